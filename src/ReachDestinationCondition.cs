/*
 * Sets up an objective that succeeds when something on the player trigger layer enters a 25-unit
 * trigger around a destination. Begin attaches a TriggerObject to the destination and registers it
 * with EventManager. The first entry raises the global and then the local success action and
 * unregisters the destination. Stop detaches the handler and unregisters the destination.
 */
using UnityEngine;
using System.Collections.Generic;

public class ReachDestinationCondition : ObjectiveCondition
{
    public Transform targetDestination;
    TriggerObject triggerObject;
    /// <summary>
    /// Radius handed to the trigger component in Begin.
    /// </summary>
    float triggerRadius = 25f;

    public ReachDestinationCondition(Transform _targetDestination)
    {
        targetDestination = _targetDestination;
    }

    public override void Begin()
    {
        // Stop and DestinationReached use this reference, so Begin must have run before either is
        // called.
        triggerObject = targetDestination.gameObject.AddComponent<TriggerObject>();
        triggerObject.SetLayer(LayerMask.NameToLayer("PlayerTriggers"));
        triggerObject.SetRadius(triggerRadius);
        triggerObject.OnTriggerEnterEvent += DestinationReached;

        EventManager.RegisterDestination(targetDestination);
        base.Begin();
    }
    
    public override void Stop()
    {
        triggerObject.OnTriggerEnterEvent -= DestinationReached;

        EventManager.UnregisterDestination(targetDestination);
        base.Stop();
    }

    void DestinationReached()
    {
        // The handler is removed first so later entries into the trigger cannot raise success
        // again.
        triggerObject.OnTriggerEnterEvent -= DestinationReached;

        if (GlobalConditionSuccess != null)
        {
            GlobalConditionSuccess();
        }

        // trigger for the actual objective
        if (ConditionSuccess != null)
        {
            ConditionSuccess();
        }

        EventManager.UnregisterDestination(targetDestination);
    }

    public override List<string> GetPrefixes()
    {
        return new List<string>() { I2.Loc.ScriptLocalization.Get("Objectives/Reach Destination Objective") };
    }

    public override List<string> GetSuffix()
    {
        return new List<string>() { string.Empty };
    }
}
