/*
 * Friendly convoy truck that always passes ConvoyTruck to the base spawn, whatever ID is
 * requested, registers through RegisterAlly, uses the Ally layer, and can add itself to Behavior
 * Designer's global ObjectivePositions list.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using WelbeVel.Utility;

public class AllyConvoy : EnemyTankAI
{
    public bool AddToGlobalObjectivePositions;
    protected override void InitializeShip(ShipObject obj)
    {
        base.InitializeShip(obj);
        // This runs after the base setup. Health and speed are then set again from ShipData when
        // it is an EnemyShipData, and the new start health is logged.
        shipData = obj.ShipData as EnemyShipData;
        if (shipData != null)
        {
            difficultyModifier = GetDifficultyModifier();
            setVehicleStats.PassVehicleSpeed(shipData.Speed);

            var h = GetComponent<Health>();
            h.StartHealth = shipData.Health * difficultyModifier;
            h.ResetHealth();
            Debug.Log("Health: " + h.CurrentHealth);
        }

        if(AddToGlobalObjectivePositions)
        {
            // The list is read from the global variable, extended in place and written back under
            // the same name.
            SharedVariable sharedVariable = GlobalVariables.Instance.GetVariable("ObjectivePositions");
            var ObjectivePositions = (SharedTransformList)sharedVariable;
            ObjectivePositions.Value.Add(transform);
            GlobalVariables.Instance.SetVariable("ObjectivePositions", ObjectivePositions);
        }
    }

    public override void SpawnShip(string ID)
    {
        base.SpawnShip("ConvoyTruck");
    }

    protected override void Register()
    {
        EventManager.RegisterAlly(this.transform);
    }

    protected override void SetShipLayer(GameObject go)
    {
        go.SetLayerRecursively(LayerMask.NameToLayer("Ally"));
    }
}
