/*
 * Plays the parent particle system while the parent ship's speed is above Treshold and stops it
 * below; at exactly Treshold neither branch runs, so the effect keeps its current state.
 */
using UnityEngine;

public class FXShipSpeed : MonoBehaviour 
{
	private Ship ship;
	private ParticleSystem ps;
	public float Treshold = 20f;
	
	void Awake()
	{
		ship = GetComponentInParent<Ship>();
		ps = GetComponentInParent<ParticleSystem>();
	}
	
	void Update () 
	{
		if (ship != null && ps != null)
		{
			if (ship.CurrentSpeed > Treshold && !ps.isPlaying)
			{
				ps.Play();
			}
			else if (ship.CurrentSpeed < Treshold && ps.isPlaying)
			{
				ps.Stop();
			}
		}
	}
}
