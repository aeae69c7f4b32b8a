/*
 * Moves the object each physics step by a Direction velocity that shrinks by 0.98 * dt of itself,
 * plus a fixed downward Gravity.
 */
using UnityEngine;

public class MoveInDirection : MonoBehaviour, IDirectionMover 
{
	public Vector3 Direction
	{
		get;
		set;
	}
	
	public Vector3 Gravity
	{
		get;
		set;
	}
	
	public float Speed
	{
		get;
		set;
	}
	
	void Start()
	{
		Gravity = new Vector3(0, -50f, 0);
	}
	
	void FixedUpdate()
	{
		// With a 0.02 s step, Direction keeps 0.9804 of its value each step.
		Direction = Direction - (Direction* 0.98f * Time.deltaTime);
		transform.position = transform.position + (Direction + Gravity) * Time.deltaTime;
	}
}
