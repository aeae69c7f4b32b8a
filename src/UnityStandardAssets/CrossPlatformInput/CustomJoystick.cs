/*
 * Implements an on-screen joystick. Pointer down recentres on the object's position, drags move
 * the stick sprite within MovementRange, and release snaps it back. UpdateAxes turns the stick's
 * offset into normalised values, stored in _vertical (from x) and _horizontal (from y), and tints
 * the direction highlights. Update sends these values every frame to EventManager as raw input,
 * throttle or brake, and steering.
 */
using System;
using UnityStandardAssets.CrossPlatformInput;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace UnityStandardAssets.CrossPlatformInput
{
	public class CustomJoystick : UnityEngine.MonoBehaviour, IPointerUpHandler, IPointerDownHandler, IDragHandler
    {
        public enum AxisOption
        {
            // Options for which axes to use
            Both, // Use both
            OnlyHorizontal, // Only horizontal
			OnlyVertical // Only vertical
        }

        /// <summary>
        /// Compared against the normalised offset, so it is a fraction of MovementRange; for
        /// example, 0.1 ignores the first tenth of travel.
        /// </summary>
        public float deadzone;
        public AxisOption axesToUse = AxisOption.Both; // The options for the axes that the still will use
		private Vector3 startPos; // Joystick start position
		private Vector3 initTouchPos;
		public Transform stickMovement; //Transform of the stick part of the joystick used for movement of the joystick icon.

		public bool useHighlights = false;
		public Image highlightUp;
		public Image highlightDown;
		public Image highlightLeft;
		public Image highlightRight;

        bool useX; // Toggle for using the x axis
        bool useY; // Toggle for using the Y axis
		public bool invertX; // Toggle for inverting the x axis
		public bool invertY; // Toggle for inverting the Y axis
        CrossPlatformInputManager.VirtualAxis horizontalVirtualAxis; // Reference to the joystick in the cross platform input
        CrossPlatformInputManager.VirtualAxis verticalVirtualAxis; // Reference to the joystick in the cross platform input

		[UnityEngine.SerializeField] protected float _movementRange = 50;
		/// <summary>
		/// Scales the radius by the canvas X scale. It reads _canvas, which Start assigns, so Start
		/// must run before any read.
		/// </summary>
		public float MovementRange {
			get {
				return this._movementRange * _canvas.transform.localScale.x;
			}
		}
		public Color highlightColor = Color.white;
        // Use this for initialization
        void Start()
        {
			startPos = this.transform.position;
            
            // Set the axes to use
            CreateVirtualAxes();


			_canvas = GetComponentInParent<Canvas> ();

			if (Application.isEditor) {
				Debug.Log("touch input wont work right now in editor, however on mobile devices it will work");
			}

        }

		/// <summary>
		/// Worked example with a range of 50 and the stick at start plus (25, 40): after the y flip
		/// and scaling, the offset is (-0.5, 0.8), so _vertical is 0.5 and _horizontal is 0.8 when
		/// neither axis is inverted.
		/// </summary>
		void UpdateAxes(Vector3 value){
			
			var offset = startPos - value;
			offset.y = - offset.y;
			offset /= MovementRange;
			if (useX)                                                                                  
			{
				if (Mathf.Abs (offset.x) > deadzone) {
					this._vertical = this.invertX ? offset.x : -offset.x;
				} else {
					this._vertical = 0f;
				}

				if (this.useHighlights) {
					if (this.highlightLeft != null) {
						// Left lights when the stick is left of start and right when it is right
						// of start, with alpha equal to the normalised distance.
						this.highlightLeft.color = new Color (this.highlightColor.r, this.highlightColor.g, this.highlightColor.b, offset.x > 0.0f ? Math.Abs (offset.x) : 0f);
					}
					if (this.highlightRight != null) {
						this.highlightRight.color = new Color (this.highlightColor.r, this.highlightColor.g, this.highlightColor.b, offset.x < 0.0f ? Math.Abs (offset.x) : 0f);
					}
				}
			}
			if (useY)                                                                                 
			{
				if (Mathf.Abs (offset.y) > deadzone) {
					this._horizontal = this.invertY ? -offset.y : offset.y;
				} else {
					this._horizontal = 0f;
				}
				if (this.useHighlights) {
					if (this.highlightUp != null) {
						this.highlightUp.color = new Color (this.highlightColor.r, this.highlightColor.g, this.highlightColor.b, offset.y > 0.0f ? Math.Abs (offset.y) : 0f);
					}
					if (this.highlightDown != null) {
						this.highlightDown.color = new Color (this.highlightColor.r, this.highlightColor.g, this.highlightColor.b, offset.y < 0.0f ? Mathf.Abs (offset.y) : 0f);
					}
				}
			}          
		}

		/// <summary>
		/// Both keep their last values between pointer events, so Update keeps resending them.
		/// </summary>
		protected float _vertical, _horizontal;
		protected Canvas _canvas;

		protected void Update(){
			EventManager.UpdateInput(new Vector2(_vertical,_horizontal));


			// At zero the brake branch runs with 0, so exactly one of throttle or brake is sent
			// each frame.
			if (_horizontal > 0) {
				EventManager.UpdateThrottleInput (_horizontal);
			} else {
				EventManager.UpdateBrakeInput (-_horizontal);
			}
			// Steering is damped as throttle or brake grows: an absolute _horizontal of 0 gives a
			// factor of 0.3 and 0.8 gives 0.14, so a _vertical of 0.5 steers 0.07.
			var angleModifier = Mathf.Lerp (0.3f, 0.1f, Mathf.Abs (_horizontal));
			EventManager.UpdateSteeringInput(_vertical * angleModifier);
		}

        void CreateVirtualAxes()
        {
            // set axes to use
            useX = (axesToUse == AxisOption.Both || axesToUse == AxisOption.OnlyHorizontal);
            useY = (axesToUse == AxisOption.Both || axesToUse == AxisOption.OnlyVertical);
        }


		public void OnDrag(PointerEventData data)
        {
			var newPos = Vector3.zero;
			if (useX)                                                                                    
			{
				// Offsets are truncated to whole units, and a disabled axis stays 0.
				var x = (int)(data.position.x - startPos.x);
				newPos.x = x;
			}

			if (useY)                                                                                        
			{
				var y = (int)(data.position.y - startPos.y);
				newPos.y = y;
			}
			// ClampMagnitude keeps the stick within MovementRange of startPos in any direction,
			// not per axis.
			stickMovement.position = (Vector3.ClampMagnitude (new Vector3 (newPos.x, newPos.y, newPos.z), MovementRange)) +
				startPos;
			UpdateAxes(stickMovement.position);
        }


		public void OnPointerUp(PointerEventData data)
		{
			// Snapping back to startPos gives a zero offset, so both enabled axes read 0 unless
			// deadzone is negative.
			stickMovement.position = startPos;
			UpdateAxes(startPos); 
        }


		public void OnPointerDown(PointerEventData data)
		{         
			// Recentres on the object's current position, so a moved joystick measures drags from
			// its new place.
			startPos =transform.position;
			// Unlike OnDrag, this uses both axes whatever axesToUse says, and the Vector2
			// conversion sets z to 0.
			Vector3 posOffset = new Vector2 (data.position.x - startPos.x, data.position.y - startPos.y);
			stickMovement.position = (Vector3.ClampMagnitude (new Vector3 (posOffset.x, posOffset.y, posOffset.z), MovementRange)) +
				startPos;
			UpdateAxes(stickMovement.position); 
        }

        void OnDisable()
        {
            // reset the input values
			_horizontal = 0;
			// Re-enabling starts from zero input instead of the last drag.
			_vertical = 0;

			if (useX)                                                                                    
			{
			}

			if (useY)                                                                                        
			{      
			}
		}
    }
}
