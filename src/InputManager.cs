/*
 * Turns on-screen button flags, the keyboard or gamepad axes and, in tilt mode, the accelerometer
 * into throttle, brake, steering and tilt values, and sends them through EventManager every frame.
 * EventManager also drives its setup. The movement setting picks which throttle control object is
 * shown and whether a combined input vector is sent. The rotate setting switches between touch and
 * tilt. UI buttons set the pressed flags through the Toggle methods, and Update reads them on the
 * next frame.
 */
using UnityEngine;

public class InputManager : MonoBehaviour 
{
	public GameObject TouchControlsScreen;
	
	public GameObject[] SteeringControls;
	public GameObject[] ThrottleControls;

	private float rightInput;
	private float leftInput;
	private float steerInput;
	
	protected bool _PressedThrottle;
	protected bool _PressedBrake;
	protected bool _PressedRight;
	protected bool _PressedLeft;

	private ThrottleType throttleType;
	private ControlType rotateControlInput = ControlType.Touch;

    public float TiltSpeedX = 1.0f;
    public float TiltSpeedY = 1.0f;

	protected void Awake()
	{
		EventManager.OnMovementSetupChanged += OnMovementSetupChanged;
		EventManager.GetMovementControl(OnMovementSetupChanged);
	}

	protected void OnMovementSetupChanged(int index)
	{
		if(ThrottleControls == null)
			return;

		// Clamping keeps an out-of-range setting from indexing past the array; the clamped index
		// is also what gets cast to ThrottleType below.
		index = Mathf.Clamp(index, 0, ThrottleControls.Length - 1);


		for (int i = 0; i < ThrottleControls.Length; i++) 
		{
			// Deactivating first means an already-active selected control still goes through a
			// disable and enable cycle.
			ThrottleControls[i].SetActive(false);
			ThrottleControls[i].SetActive(index == i);
		}
		
		throttleType = (ThrottleType)index;
	}

	protected void OnDestroy()
	{
		EventManager.OnMovementSetupChanged -= OnMovementSetupChanged;
	}

	private void OnEnable()
	{
		EventManager.GetMovementControl(OnMovementSetupChanged);
		EventManager.OnRotateControlSetupChanged += SetControlType;
	}
	
	private void OnDisable()
	{
		EventManager.OnRotateControlSetupChanged -= SetControlType;

		// Zeros are sent so listeners do not keep the last throttle, brake and steering values
		// while this component is inactive.
		EventManager.UpdateThrottleInput(0);
		EventManager.UpdateBrakeInput(0);
		EventManager.UpdateSteeringInput(0);
	}
	
	private void Start()
	{
		EventManager.GetCameraControl(SetControlType);
	}
	
	private void Update()
	{
		if(rotateControlInput == ControlType.Tilt)
		{
			Vector3 dir = Vector3.zero;
			dir.x = Input.acceleration.x;
			dir.y = Input.acceleration.y;

			// Capping the length at 1 keeps diagonal tilt from exceeding straight tilt; for
			// example (0.9, 0.9) has squared length 1.62 and becomes about (0.71, 0.71).
			if (dir.sqrMagnitude > 1) 
			{
				dir.Normalize();
			}

            EventManager.UpdateXAcceleration(dir.x * TiltSpeedX);
            EventManager.UpdateYAcceleration(dir.y * TiltSpeedY);
		}

		float horizontalInput = 0;
		float verticalInput = _PressedThrottle ? 1:0;
		// Only the positive half of the axis counts as throttle; a held button plus axis 0.5 gives
		// 1.5, clamped to 1.
		verticalInput += Mathf.Clamp01(Input.GetAxis("Vertical"));
		verticalInput = Mathf.Clamp01(verticalInput);

		float brakeInput = _PressedBrake ? 1:0;
		// The negative half of the same axis becomes brake: axis -0.6 gives 0.6.
		brakeInput += Mathf.Clamp(Input.GetAxis("Vertical"), -1f, 0) * -1;
		brakeInput = Mathf.Clamp01(brakeInput);

		if(_PressedRight || _PressedLeft)
		{
			// Both buttons held cancel to 0.
			horizontalInput += (_PressedRight ? 1.0f : 0.0f)   
				+ (_PressedLeft ?   -1.0f : 0.0f);
		}
		
		horizontalInput += Input.GetAxis("Horizontal");
		horizontalInput = Mathf.Clamp(horizontalInput, -1.0f, 1.0f);

		EventManager.UpdateThrottleInput(verticalInput);
		EventManager.UpdateBrakeInput(brakeInput);
		EventManager.UpdateSteeringInput(horizontalInput);

		if(throttleType == ThrottleType.Auto)
		{
			// In Auto mode throttle and brake merge into one signed value; for example throttle 1
			// and brake 0.6 give 0.4.
			EventManager.UpdateInput(new Vector2(horizontalInput, Mathf.Clamp(verticalInput + -brakeInput, -1, 1)));
		}
	}
	
	private void SetControlType(int control)
	{
		rotateControlInput = (ControlType)control;

		switch(rotateControlInput)
		{
		case ControlType.Tilt:
			TouchControlsScreen.SetActive(false);
			break;
		case ControlType.Touch:
			TouchControlsScreen.SetActive(true);
			break;
		}
	}
	
	public void OnSteeringInputChanged(float input)
	{
		EventManager.UpdateSteeringInput(input);
	}
	
	public void PressFire()
	{
		EventManager.FireInput();
	}
	
	public void ToggleThrottle(bool state)
	{
		_PressedThrottle = state;
	}
	
	public void ToggleBrake(bool state)
	{
		_PressedBrake = state;
	}
	
	public void ToggleRight(bool state)
	{
		_PressedRight = state;
	}
	
	public void ToggleLeft(bool state)
	{
		_PressedLeft = state;
	}
}
