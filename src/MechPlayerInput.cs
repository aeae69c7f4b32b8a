/*
 * Turns input events into the player's move vector and keeps the player facing the camera's yaw,
 * along with a body and a spine transform for ships that have a special rotation point. OnEnable
 * registers with the player event handler and subscribes to input, boost and the PlayerShip's
 * spawn event; a spawn with a special point moves the camera step from Update to LateUpdate. A
 * boost runs a DOTween float from 0 to 1 that raises motor acceleration along BoostCurve and
 * forces forward input, blocking ordinary input until it ends, then restores the acceleration
 * recorded in Start.
 */
using UnityEngine;

using DG.Tweening;

public class MechPlayerInput : MonoBehaviour 
{		
	protected 	vp_FPPlayerEventHandler 	m_FPPlayer;
	public vp_FPPlayerEventHandler FPPlayer
	{
			get
		{
			if (m_FPPlayer == null)
			{
				m_FPPlayer = transform.root.GetComponentInChildren<vp_FPPlayerEventHandler>();
			}
			
			return m_FPPlayer;
		}
	}
	
	protected   	Health				_health;
	public 	Health Health
	{
		get
		{
			if (_health == null)
			{
				_health = transform.GetComponent<Health>();
			}
			return _health;
		}
	}
	
	protected       GameCamera              _gameCamera;
	public  GameCamera GameCamera
	{
		get
		{
			// Without a main camera nothing is cached, so the lookup is tried again on the next
			// access.
			if (_gameCamera == null)
			{
				Camera mainCamera = Camera.main;
				if (mainCamera != null)
				{
					_gameCamera = mainCamera.GetComponentInParent<GameCamera>();
				}
				else
				{
					return null;
				}
			}
			return _gameCamera;
		}
	}
	
	
	protected Vector2 m_MouseLookSmoothMove = Vector2.zero;
	protected Vector2 m_MouseLookRawMove = Vector2.zero; 
	/// <summary>
	/// Written through OnValue_InputMoveVector; InputCamera reads it to tell moving from idle.
	/// </summary>
	protected Vector2 m_MoveVector = Vector2.zero;
	
			protected		DG.Tweening.Tween			_boostTween;
	public 			float						BoostAcceleration = 2f;
	public AnimationCurve BoostCurve;
	
	protected 		vp_FPController				_controller;
	public vp_FPController FPController
	{
		get
		{
			if (_controller == null)
			{
				_controller 	= GetComponent<vp_FPController>();
			}
			return _controller;
		}
	}
	
	protected 		PlayerShip					_playerShip;
	
	protected void Start()
	{
		// Saved so OnBoostComplete can restore it; Unity runs Start after the first OnEnable.
		_defaultMotorAcceleration = FPController.MotorAcceleration;
	}
	
	protected void OnEnable()
	{
		if (FPPlayer != null)
			FPPlayer.Register(this);
		
		EventManager.OnInputChanged += EventManager_OnInputChanged;
		EventManager.OnBoost += EventManager_OnBoost;
		// event is broadcasted from PlayerShip so we have to listen to it!
		_playerShip = GetComponent<PlayerShip>();
		// A ship spawned before this component was enabled is handled immediately below.
		_playerShip.OnShipSpawned += OnShipSpawned;
		if (_playerShip.ShipInfo != null)
		{
			OnShipSpawned();
		}
	}
	
			protected 		float						_defaultMotorAcceleration;
	
	private	bool 							SpecialRotation = false;
	/// <summary>
	/// Set once the spine's local rotation has been zeroed in LateUpdate, and never cleared.
	/// </summary>
	private 	bool							DlcMechSpineChanged;
	
	private				Transform					RotationPoint;
	private				Transform					FullBodyRotation;
	
	private		Quaternion 					currentRotation;
	private       Quaternion                  lastRotation;
	private		Quaternion 					newRotation;
	
	public 			Vector3						RotationOffset;
	
	/// <summary>
	/// Stays false until the player first moves with a special rotation point; until then the idle
	/// body follows the camera yaw.
	/// </summary>
	private				bool							SpecialRotationUsed = false;
	
	
	protected void OnShipSpawned()
	{
		// Cleared first so a ship without a special point returns to the Update path; the stored
		// transforms are kept.
		SpecialRotation = false;
		if(_playerShip.ShipInfo.HasSpecialRotationPoint)
		{
			SpecialMechRotation(_playerShip.ShipInfo.ObjectRotationPoint, _playerShip.ShipInfo.transform);	
		}
	}	
	
	protected void OnDisable()
	{
		if (FPPlayer != null)
			FPPlayer.Unregister(this);
		
		// event is broadcasted from PlayerShip so we have to listen to it!
		_playerShip.OnShipSpawned -= OnShipSpawned;
		EventManager.OnInputChanged -= EventManager_OnInputChanged;
		EventManager.OnBoost -= EventManager_OnBoost;
		PlayerShip playerShip = GetComponent<PlayerShip>();
		playerShip.OnShipSpawned -= OnShipSpawned;
	}
	
	
	protected void Update()
	{
		// A dead player gets a zero move vector every frame, so the controller stops.
		if(Health.IsAlive())
		{
			if(!SpecialRotation)
				InputCamera();
		}
		else
		{
			FPPlayer.InputMoveVector.Set(Vector2.zero);
		}
	}
	
	
	protected void LateUpdate()
	{
		// Special-rotation writes happen here, after Unity's animation update, so the Animator
		// does not overwrite the spine this frame.
		if(SpecialRotation && Health.IsAlive())
		{
			InputCamera();
			if(!DlcMechSpineChanged && RotationPoint != null)
			{
				// Zeroed only on the first such frame.
				RotationPoint.localEulerAngles = Vector3.zero;
				DlcMechSpineChanged = true;
			}
		}
	}
	
	private void SpecialMechRotation(Transform item, Transform item2)
	{
		SpecialRotation = true;
		FullBodyRotation = item2;
		RotationPoint = item;
		
		RotationOffset = new Vector3(0, -90, -90);
		// Requires a main camera under a GameCamera at the moment the ship spawns.
		lastRotation.eulerAngles = GameCamera.transform.eulerAngles;
	}
	
	protected virtual void InputCamera()
	{	
		if(GameCamera != null &&  Health != null && Health.IsAlive())
		{
			if(SpecialRotation)
			{						
				// While moving, the body tweens over 0.5 s to the camera yaw, keeping its own
				// pitch and roll, and currentRotation records the camera rotation.
				if (m_MoveVector.x != 0 || m_MoveVector.y != 0)
				{
					currentRotation = Quaternion.Euler(GameCamera.transform.eulerAngles);
					FullBodyRotation.DORotate(new Vector3(FullBodyRotation.rotation.eulerAngles.x, GameCamera.transform.eulerAngles.y, FullBodyRotation.rotation.eulerAngles.z), 0.5f, RotateMode.Fast);
					
					if (!SpecialRotationUsed)
					{
						SpecialRotationUsed = true;						
					}					
				}
				else
				{
					// When idle the body holds the yaw recorded on the last moving frame, or
					// tracks the camera if the player has not moved yet.
					if (lastRotation != currentRotation)
						lastRotation = currentRotation;


					if(!SpecialRotationUsed)
						FullBodyRotation.rotation = Quaternion.Euler(new Vector3(0f, GameCamera.transform.eulerAngles.y, 0));
					else
						FullBodyRotation.rotation = Quaternion.Euler(new Vector3(0f, lastRotation.eulerAngles.y, 0));
				}				
				
				// The spine takes the camera yaw relative to the player before the player turns:
				// player yaw 30 and camera yaw 75 give a 45 degree turn plus RotationOffset, on
				// top of the player's rotation.
				RotationPoint.rotation = FPPlayer.transform.rotation * Quaternion.Euler(new Vector3(0, GameCamera.transform.eulerAngles.y - FPPlayer.transform.eulerAngles.y, 0) + RotationOffset);
				// The player then takes the camera yaw, so next frame's difference holds only the
				// camera's further movement.
				FPPlayer.transform.eulerAngles = new Vector3(0f, GameCamera.transform.eulerAngles.y, 0);
				
			}
			else
			{
				FPPlayer.transform.eulerAngles = new Vector3(0f, GameCamera.transform.eulerAngles.y, 0);
			}
		}
	}
	
	protected virtual void EventManager_OnBoost(float duration)
	{
		// DOTween's Kill does not run OnComplete by default, so overlapping boosts do not reset
		// acceleration and input in between.
		if (_boostTween != null)
		{
			_boostTween.Kill();
		}
		_boostTween = DOVirtual.Float(0f, 1f, duration, UpdateBoost);
		_boostTween.OnComplete(OnBoostComplete);
	}
	
	protected void UpdateBoost(float value)
	{
		if(Health.IsAlive())
		{
			// Example: a curve value of 0.5 with a default of 1 and a BoostAcceleration of 2 gives
			// 1.5; Lerp clamps curve values outside 0 to 1.
			float currentValue = BoostCurve.Evaluate(value);
			FPController.MotorAcceleration = Mathf.Lerp(_defaultMotorAcceleration, BoostAcceleration, currentValue);
			// Forward input is reapplied on every tween step, overriding anything the player
			// sends.
			FPPlayer.InputMoveVector.Set(new Vector2(0, 1f));
		}
	}
	
	protected void OnBoostComplete()
	{
		FPPlayer.InputMoveVector.Set(new Vector2(0, 0));
		FPController.MotorAcceleration = _defaultMotorAcceleration;
	}
	
	protected virtual void EventManager_OnInputChanged(Vector2 input) 
	{
		if(Health.IsAlive())
		{
			// Input is dropped while a boost tween is playing; a finished tween no longer blocks
			// it.
			if((_boostTween != null && !_boostTween.IsPlaying()) || _boostTween == null)
			{
				FPPlayer.InputMoveVector.Set(input);
			}
		}
	}
	
	protected virtual Vector2 OnValue_InputMoveVector
	{
		get
		{
			return m_MoveVector;
		}
		// (1,1) has squared length 2 and becomes about (0.707, 0.707); (0.5, 0.5) passes
		// unchanged.
		set
		{
			// prevent surplus speed when strafing diagonally
			m_MoveVector = (value.sqrMagnitude > 1) ? value.normalized : value;
		}
	}
}
