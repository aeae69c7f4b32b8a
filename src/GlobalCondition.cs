/*
 * Forwards another condition's global success and fail actions as this condition's own local
 * success and fail, but only between Begin and Stop.
 */
using UnityEngine;

public class GlobalCondition : ObjectiveCondition
{
    private readonly ObjectiveCondition globalCondition;

    public GlobalCondition(ObjectiveCondition _globalCondition)
    {
        globalCondition = _globalCondition;
    }

    public override void Begin()
    {
        // This binds the delegate values held by ConditionSuccess and ConditionFail at this
        // moment, so handlers added to those fields after Begin are not reached through this
        // subscription.
        globalCondition.GlobalConditionSuccess += ConditionSuccess;
        globalCondition.GlobalConditionFail += ConditionFail;
        base.Begin();
    }

    public override void Stop()
    {
        globalCondition.GlobalConditionSuccess -= ConditionSuccess;
        globalCondition.GlobalConditionFail -= ConditionFail;
        base.Stop();
    }
}
