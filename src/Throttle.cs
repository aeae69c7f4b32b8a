/*
 * Each update, this task slows the aircraft when it is within DistanceToDeAccelerate of Target and
 * ForceThrottle is off, and speeds it up otherwise. It keeps running and fails only when Target is
 * unset.
 */
using UnityEngine;

using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

[TaskCategory("WarShip/AirCraft/Movement")]
public class Throttle : Action
{
    public SharedTransform Target;
    public float DistanceToDeAccelerate;
    public SharedBool ForceThrottle;
    private AirCraftController craft;

    public override void OnAwake()
    {
        craft = gameObject.GetComponent<AirCraftController>();
    }

    public override TaskStatus OnUpdate()
    {
        if (Target.Value == null) return TaskStatus.Failure;

        Vector3 distanceFromTarget = Target.Value.position - transform.position;

        // Squared lengths avoid a square root. With DistanceToDeAccelerate 50, slowing starts
        // below a squared distance of 2500.
        if (!ForceThrottle.Value && distanceFromTarget.sqrMagnitude < DistanceToDeAccelerate * DistanceToDeAccelerate)
        {
            craft.DeAccelerate();
        }
        else
        {
            craft.Accelerate();
        }

        return TaskStatus.Running;
    }

}
