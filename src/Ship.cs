/*
 * Base movement for vehicles. Subclasses fill the steer, throttle and brake inputs, and Navigation
 * turns them into a forward speed and a yaw rotation, then clears them.
 */
using UnityEngine;

public class Ship : MonoBehaviour
{
	[Header("Ship Movement")]
    public float Speed;
    public float Acceleration;
    public float RotationSpeed;

	protected float steerInput;
	protected float throttleInput;
	protected float brakeInput;
    protected float currentSpeed;
	protected float currentRotation;
	protected float speedIncrease;

	public Rigidbody Rigidbody { get; protected set; }
	public float ShipSize { get; protected set; }

	/// <summary>
	/// Read only.
	/// </summary>
	public float CurrentSpeed
	{
		get { return currentSpeed; }

	}

	protected virtual void OnEnable()
	{
		Rigidbody = GetComponent<Rigidbody>();
	}

	protected virtual void OnDisable()
	{

	}

	protected virtual void Start()
	{

	}

	protected virtual void Update()
	{

	}

	protected virtual void FixedUpdate()
	{

	}

	/// <summary>
	/// Adds amount to the target speed until the method named ResetSpeed runs, time seconds later.
	/// </summary>
	protected void IncreaseSpeed(float amount, float time)
	{
		speedIncrease = amount;
		Invoke("ResetSpeed", time);
	}
	
	void ResetSpeed()
	{
		speedIncrease = 0;
	}


	protected virtual void Navigation()
	{
		// handle speed
		float desiredSpeed = (Speed + speedIncrease) * (throttleInput + -brakeInput);
		if ( currentSpeed != desiredSpeed )
		{
			float dampedAcceleration = Acceleration;

			// Without braking, the speed never drops toward a lower target because acceleration is
			// zeroed, so releasing the throttle holds the current speed.
			if ( currentSpeed > desiredSpeed && brakeInput == 0 )
			{
				dampedAcceleration = 0;
			}

			currentSpeed = Mathf.MoveTowards( currentSpeed, desiredSpeed, Time.deltaTime * dampedAcceleration );

            OnSpeedChanged();
		}

		// handle rotation
		float speedInput = currentSpeed / Speed;
		// Steering works at 40% when stopped and at full strength from 60% of Speed. It reverses
		// when moving backwards and also at exactly zero speed.
		float dampedSteering = Mathf.Clamp01( 0.4f + Mathf.Abs( speedInput ) );

        float desiredRotation = RotationSpeed * steerInput * dampedSteering * (speedInput == 0 ? -1 : Mathf.Sign(speedInput));
		if ( desiredRotation != currentRotation )
		{
			currentRotation = Mathf.MoveTowards( currentRotation, desiredRotation, Time.deltaTime * RotationSpeed );
		}

		// apply rotation
		Vector3 euler = Vector3.up * Time.deltaTime * currentRotation;
		transform.Rotate( euler );

		// Inputs are cleared on every call, so they must be supplied again before each navigation
		// step.
		steerInput = 0;
		throttleInput = 0;
		brakeInput = 0;
	}

    protected virtual void OnSpeedChanged()
    {

    }

	public void SetShipSize( float size )
	{
		ShipSize = size;

		EventManager.RegisterShipSize( transform, ShipSize );
	}
}
