/*
 * Ally ship that registers as an ally rather than an enemy, spawns by its TankType name and uses
 * the Ally layer.
 */
using UnityEngine;
using WelbeVel.Utility;


public class AllyShip : Enemy
{
	protected override void Start()
	{
        EventManager.RegisterAlly(this.transform);
        SpawnShip(TankType.ToString());
	}
    protected override void SetShipLayer(GameObject go)
    {
        go.SetLayerRecursively(LayerMask.NameToLayer("Ally"));
    }
	
}
