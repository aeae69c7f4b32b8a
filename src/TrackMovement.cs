/*
 * Animates a tracked vehicle's two track renderers and their wheels from the vehicle controller's
 * speed and steering. Initialize must run first: it takes the track renderers and speeds from the
 * child ShipInfo, collects each track's child transforms as wheels and gives each one a random
 * starting angle. Update then scrolls each track's texture offset and spins its wheels by the same
 * per-frame distance. When turning in place the two tracks run in opposite directions, and when
 * turning while moving the inner track is slowed by CompensationSpeed.
 */
using UnityEngine;

public class TrackMovement : MonoBehaviour 
{
	public float ScrollSpeed = 1.0f;
	public float RotationSpeed = 700;
	public float CompensationSpeed = 0.5f;
	
	public Renderer LeftTrack;
	private Transform[] LeftWheels;
	
	public Renderer RightTrack;
	private Transform[] RightWheels;
	
	private float leftOffset = 0f;
	private float rightOffset = 0f;
	
	private EVP.VehicleController controller;
	
	private bool initialized = false;
	/// <summary>
	/// Fraction of ScrollSpeed used when turning on the spot.
	/// </summary>
	private float OnSpotTurnSpeed = 0.15f;

	public void Initialize()
	{
		controller = GetComponent<EVP.VehicleController>();
		ShipInfo info = GetComponentInChildren<ShipInfo>();
		if (info == null)
		{
			// Without a ShipInfo child, Update stays idle.
			initialized = false;
			return;
		}
		
		if (info.Tracks.Length >= 2)
		{
			LeftTrack = info.Tracks[0];

			RightTrack = info.Tracks[1];
			ScrollSpeed = info.TrackScrollSpeed;
			RotationSpeed = info.TrackRotationSpeed;
			initialized = true;
		}
		else
		{
			// With fewer than two tracks, initialized keeps whatever value it had before.
			return;
		}
		
		if (LeftTrack.transform.childCount != 0)
		{
			LeftWheels = new Transform[LeftTrack.transform.childCount];
			for (int i = 0; i < LeftWheels.Length; i++)
			{
				LeftWheels[i] = LeftTrack.transform.GetChild(i);
				// Each wheel starts at a different random angle.
				LeftWheels[i].Rotate(new Vector3(Random.Range(0, 360), 0, 0));
			}
		}
		
		if (RightTrack.transform.childCount != 0)
		{
			RightWheels = new Transform[RightTrack.transform.childCount];
			for (int i = 0; i < RightWheels.Length; i++)
			{
				RightWheels[i] = RightTrack.transform.GetChild(i);
				RightWheels[i].Rotate(new Vector3(Random.Range(0, 360), 0, 0));
			}
		}
	}
	
	
	void Update () 
	{
		if (!initialized)
			return;
		
		if(controller.steerInput != 0)
		{
			if (controller.steerInput < 0)
			{
				// Speed under 0.2 in either direction counts as turning on the spot: the tracks
				// move opposite ways at ScrollSpeed * 0.15 per second.
				if (Mathf.Abs(controller.speed) < 0.2f)
				{
					float distanceOnSec = ScrollSpeed * Time.deltaTime * OnSpotTurnSpeed;
					leftOffset += distanceOnSec;
					rightOffset -= distanceOnSec;

					RotateWheels(LeftWheels, -1, distanceOnSec);
					RotateWheels(RightWheels, 1, distanceOnSec);
				}
				else
				{
					// InverseLerp clamps to 0..1, so a negative speed while steering gives 0 and
					// the tracks stand still; the inner left track moves at CompensationSpeed
					// times the outer track.
					float percent = Mathf.InverseLerp(0, controller.maxSpeedForward, controller.speed);
					float distanceOnSec = ScrollSpeed * Time.deltaTime * percent;
					leftOffset -= distanceOnSec * CompensationSpeed;
					rightOffset -= distanceOnSec;
					RotateWheels(LeftWheels, 1, distanceOnSec * CompensationSpeed);
					RotateWheels(RightWheels, 1, distanceOnSec);
				}


			}

			else if (controller.steerInput > 0)
			{
				if (Mathf.Abs(controller.speed) < 0.2f)
				{
					float distanceOnSec = ScrollSpeed * Time.deltaTime * OnSpotTurnSpeed;
					leftOffset -= distanceOnSec;
					rightOffset += distanceOnSec;
					
					RotateWheels(LeftWheels, 1, distanceOnSec);
					RotateWheels(RightWheels, -1, distanceOnSec);
				}
				else
				{
					// Mirror of the left turn, with the right track on the inside.
					float percent = Mathf.InverseLerp(0, controller.maxSpeedForward, controller.speed);
					float distanceOnSec = ScrollSpeed * Time.deltaTime * percent;
					leftOffset -= distanceOnSec;
					rightOffset -= distanceOnSec * CompensationSpeed;
					
					RotateWheels(LeftWheels, 1, distanceOnSec);
					RotateWheels(RightWheels, 1, distanceOnSec * CompensationSpeed);
				}
			}
		}
		else if (controller.speed > 0)
		{
			// Driving forward
			float percent = Mathf.InverseLerp(0, controller.maxSpeedForward, controller.speed);
			// Example: ScrollSpeed 1, a 0.02 s frame and half of maxSpeedForward give 0.01 of
			// texture scroll, and RotateWheels turns each wheel by 0.01 * 700 = 7 degrees.
			float distanceOnSec = ScrollSpeed * Time.deltaTime * percent;

			leftOffset -= distanceOnSec;
			RotateWheels(LeftWheels, 1, distanceOnSec);
			rightOffset -= distanceOnSec;
			RotateWheels(RightWheels, 1, distanceOnSec);
		}
		else
		{
			// Driving reverse
			float percent = Mathf.InverseLerp(0, controller.maxSpeedReverse, Mathf.Abs(controller.speed));
			// Speed exactly 0 with no steering ends up here with percent 0, so nothing moves.
			float distanceOnSec = ScrollSpeed * Time.deltaTime * percent;
			
			leftOffset += distanceOnSec;
			RotateWheels(LeftWheels, -1, distanceOnSec);
			rightOffset += distanceOnSec;
			RotateWheels(RightWheels, -1, distanceOnSec);
		}

		// Renderer.material gives this renderer its own material instance, so the offset affects
		// only this track.
		LeftTrack.material.mainTextureOffset = new Vector2(leftOffset, 0f);
		RightTrack.material.mainTextureOffset = new Vector2(rightOffset, 0f);
	}
	
	private void RotateWheels(Transform[] list, float direction, float speed)
	{
		// A track with no child transforms has a null list and is skipped.
		if (list == null)
			return;

		for (int i = 0; i < list.Length; i++)
		{
			// Spins about local X by distance times direction times RotationSpeed degrees.
			list[i].Rotate(new Vector3(speed * direction * RotationSpeed, 0, 0), Space.Self);
		}
	}
}
