/*
 * Steers an enemy ship from its NavMeshAgent. Each Update runs the base update and then
 * Navigation, which turns the agent's desired velocity into the ship's local space. From that it
 * sets the steering, throttle and brake values and eases currentSpeed and currentRotation toward
 * the local velocity. FixedUpdate is overridden with an empty body, so the base FixedUpdate is
 * never called.
 */
using UnityEngine;

public class EnemyShip : CharacterShip 
{
	public UnityEngine.AI.NavMeshAgent Navigator;

	public float shipSteeringInput;
	public float shipThrottleInput;
	public float shipBrakeInput;


	protected override void Start()
	{
		base.Start();
		// The agent's speed is copied from Speed once, at start; later changes to Speed do not
		// reach the agent.
		Navigator.speed = Speed;
	}

	protected override void Update()
	{
		base.Update();
		Navigation();
		// This pins the agent's transform back onto its parent's origin every frame.
		Navigator.transform.localPosition = Vector3.zero; 
		Debug.Log(Navigator.velocity);

	}

	protected override void FixedUpdate()
	{
	}


	protected override void Navigation()
	{

		Vector3 vel = transform.InverseTransformDirection(Navigator.desiredVelocity);

		float tmp = vel.z;

		if(tmp != currentSpeed)
		{
			// With currentSpeed 0, a local forward speed of 10, deltaTime 0.02 and Acceleration 5,
			// the factor is 0.1, so currentSpeed becomes 1 this frame.
			currentSpeed = Mathf.Lerp(currentSpeed, tmp, Time.deltaTime * Acceleration);
		}

		shipThrottleInput = 0;
		shipBrakeInput = 0;


		// Local sideways velocity is scaled by 1/10 and clamped: x = 4 gives steering 0.4, and x =
		// 15 or more gives 1.
		tmp = Mathf.Clamp((transform.InverseTransformDirection(Navigator.desiredVelocity).x / 10), -1f, 1f);

		shipSteeringInput = tmp;


		if (vel.z > 0) 
		{
			// Forward speed minus sideways speed, clamped to 0..1: z = 8 and x = 3 gives full
			// throttle, while z = 2 and x = 3 gives 0.
			tmp = Mathf.Clamp(Mathf.Abs( transform.InverseTransformDirection(Navigator.desiredVelocity).z) -  Mathf.Abs(transform.InverseTransformDirection(Navigator.desiredVelocity).x),0, 1f);
			shipThrottleInput =tmp;
		}
		else
		{
			// Zero or backward local velocity drives the brake value with the same clamped
			// formula.
			tmp = Mathf.Clamp(Mathf.Abs( transform.InverseTransformDirection(Navigator.desiredVelocity).z)-  Mathf.Abs(transform.InverseTransformDirection(Navigator.desiredVelocity).x),0, 1f);
			shipBrakeInput =tmp;
		}


		if(vel.x != currentRotation)
		{
			currentRotation = Mathf.Lerp(currentRotation, vel.x, Time.deltaTime * RotationSpeed);
		}
	}

}
