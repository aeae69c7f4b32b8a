/*
 * Enemy-layer convoy that passes ConvoyTruck to the base spawn whatever ID is requested.
 */
using UnityEngine;
using WelbeVel.Utility;


public class EnemyConvoy : EnemyTankAI
{
    protected override void SetShipLayer(GameObject go)
    {

        go.SetLayerRecursively(LayerMask.NameToLayer("Enemy"));
    }

    public override void SpawnShip(string ID)
    {
        base.SpawnShip("ConvoyTruck");
    }
}
