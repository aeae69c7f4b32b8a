/*
 * Ends the death sequence immediately by calling Complete.
 */
using UnityEngine;

public class GroundDeath : Death 
{
	public string DestroyedBuildingPrefab;


	protected override void DoDeath()
	{
		Complete();
	}
}
