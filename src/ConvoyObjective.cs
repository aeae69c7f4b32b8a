/*
 * Records each transform that enters the child trigger, once only, on top of the inherited
 * destructible tracking. Each new arrival is then passed to TargetsReachedDestinationChanged.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

public class ConvoyObjective : MissionDestructibles
{
    List<Transform> completedTargets = new List<Transform>();
    TriggerObject waypoint;

    public Action<Transform> TargetsReachedDestinationChanged;

    protected override void OnEnable()
    {
        base.OnEnable();
        waypoint = GetComponentInChildren<TriggerObject>();
        if (waypoint != null)
        {
            waypoint.OnTransformEnterEvent += TriggerEnterEvent;
        }
    }

    void TriggerEnterEvent(Transform item)
    {
        // A transform that leaves and enters again is ignored, so listeners hear about each
        // transform only once.
        if (completedTargets.Contains(item)) return;
        completedTargets.Add(item);
        if (TargetsReachedDestinationChanged != null)
        {
            TargetsReachedDestinationChanged(item);
        }
    }
}
