/*
 * Succeeds when Target is strictly closer than Distance, comparing squared lengths. It fails when
 * Target is farther or unset.
 */
using UnityEngine;

using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

[TaskCategory("WarShip/Basic")]
public class WithinRange : Conditional
{
    public SharedTransform Target;        public float Distance;
    public bool DiscardY;

    public override TaskStatus OnUpdate()
    {
        if (Target.Value != null)
        {
            Vector3 distanceFromTarget = Target.Value.position - transform.position;
            // DiscardY measures only horizontal distance. For example, a target 3 units away and
            // 100 above counts as 3 away.
            distanceFromTarget.y = (DiscardY) ? 0 : distanceFromTarget.y;

            if (distanceFromTarget.sqrMagnitude < Distance * Distance)
            {
                return TaskStatus.Success;
            }
            else
            {
                return TaskStatus.Failure;
            }
        }
        return TaskStatus.Failure;
    }
}
