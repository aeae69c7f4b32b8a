/*
 * Tells this object's AirCraftController to head up and succeeds at once; the controller is
 * fetched once in OnAwake.
 */
using UnityEngine;

using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

[TaskCategory("WarShip/AirCraft/Movement")]
public class TurnUp : Action
{
    private AirCraftController craft;

    public override void OnAwake()
    {
        craft = gameObject.GetComponent<AirCraftController>();
    }

    public override TaskStatus OnUpdate()
    {
        craft.HeadUp();

        return TaskStatus.Success;
    }

}
