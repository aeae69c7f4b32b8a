/*
 * Steers the aircraft toward Target every update and keeps running, failing only when Target is
 * unset. Beyond 10 degrees off its heading it turns toward the target; within that cone it heads
 * forward.
 */
using UnityEngine;

using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

[TaskCategory("WarShip/AirCraft/Movement")]

public class TurnToTarget : Action
{
    public SharedTransform Target;
    private AirCraftController craft;

    public override void OnAwake()
    {
        craft = gameObject.GetComponent<AirCraftController>();
    }

    public override TaskStatus OnUpdate()
    {
        if (Target.Value == null) return TaskStatus.Failure;

        float a = Vector3.Angle(gameObject.transform.forward, (Target.Value.position - transform.position));

        Vector3 cross = Vector3.Cross(gameObject.transform.forward, (Target.Value.position - transform.position));

        if (a > 10)
        {
            // In Unity's left-handed axes, cross(forward, right).y is positive. So a negative y
            // means the target lies to the left.
            if (cross.y < 0)
            {
                craft.TurnLeft();
            }
            else
            {
                craft.TurnRight();
            }
        }
        else
        {
            craft.HeadForward();
        }

        return TaskStatus.Running;
    }
}
