/*
 * One serializable mission step that turns its condition data into live conditions and ends on
 * whichever condition reports first. Begin builds a condition for each data entry by type, hooks
 * its success and fail callbacks and starts it; UpdateObjective ticks the live ones each frame for
 * Mission. The first success or fail unhooks and stops every condition, then passes the result up
 * through ObjectiveSuccess or ObjectiveFail, which Mission subscribes to.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class MissionObjective
{
    public string ObjectiveDescription;
    [SerializeField]
    public List<ObjectiveConditionData> ObjectiveConditionData;

    public ObjectiveCondition[] objectiveConditions { get; protected set; }

    public Action ObjectiveSuccess;
    public Action ObjectiveFail;

    /// <summary>
    /// Set only when at least one condition was created, so an objective with no usable conditions
    /// is never updated and never ends by itself.
    /// </summary>
    protected bool active = false;

    public int ObjectiveConditionCompleteCount()
    {
        int count = 0;
        foreach (var item in objectiveConditions)
        {
            count++;
        }
        return count;
    }

    public void Begin(ref GlobalMissionObjective globalObjective)
    {
        objectiveConditions = new ObjectiveCondition[ObjectiveConditionData.Count];

        // Required-target multiplier: 1 plus 0.25 per difficulty step, or 1 without a LoadInScenes
        // instance. At difficulty 2 it is 1.5, so 7 required targets become 10.5, which the uint
        // cast truncates to 10; only DestroyTargets is scaled.
        float a = 1;
        if (LoadInScenes.Instance != null && LoadInScenes.Instance.Difficulty > 0)
        {
            a += 0.25f * LoadInScenes.Instance.Difficulty;
        }
        for (var x = 0; x < ObjectiveConditionData.Count; x++) {
            bool alreadySuceeded = false;

            switch (ObjectiveConditionData[x].ConditionType) {
                case ConditionType.DestroyTargets:
                    objectiveConditions[x] = new DestroyTargetsCondition(ObjectiveConditionData[x].Destructibles, (uint)(ObjectiveConditionData[x].RequiredTargets * a),
                        ObjectiveConditionData[x].UseSeperateRequiredTargets, ObjectiveConditionData[x].GroupRequiredTargets);
                    break;
                case ConditionType.ReachDestination:
                    objectiveConditions[x] = new ReachDestinationCondition(ObjectiveConditionData[x].Destination);
                    break;
                case ConditionType.ProtectTargets:
                    objectiveConditions[x] = new ProtectTargetsCondition(ObjectiveConditionData[x].Destructibles, ObjectiveConditionData[x].RequiredTargets);
                    break;
                case ConditionType.TimeLimit:
                    objectiveConditions[x] = new TimeLimitCondition(ObjectiveConditionData[x].TimeLimit, ObjectiveConditionData[x].SuccessOnZero);
                    break;
                case ConditionType.EnableGameObjects:
                    objectiveConditions[x] = new EnableGameObjectsCondition(ObjectiveConditionData[x].EnableGameObjects, ObjectiveConditionData[x].ObjectiveDescriptionKey);
                    break;
                case ConditionType.SubscribeToGlobal:
                    int index = ObjectiveConditionData[x].GlobalIndex;
                    // A negative index means no global condition was chosen and aborts Begin with
                    // an exception.
                    if (index >= 0) {
                        // Completion is read before starting, and the shared condition is begun
                        // only if idle, so several objectives can wrap the same running global
                        // condition.
                        alreadySuceeded = globalObjective.objectiveConditions[index].Complete;
                        if (!globalObjective.objectiveConditions[index].Active) {
                            globalObjective.objectiveConditions[index].Begin();
                        }
                        objectiveConditions[x] = new GlobalCondition(globalObjective.objectiveConditions[index]);
                    }
                    else {
                        throw new Exception("No Global Objective Condition selected!");
                    }
                    break;
            }

            // Condition types without a case leave a null slot, which every later loop skips.
            if (objectiveConditions[x] != null)
            {
                objectiveConditions[x].ConditionSuccess += OnConditionSuccess;
                objectiveConditions[x].ConditionFail += OnConditionFail;
                objectiveConditions[x].Begin();
                active = true;

                // A global condition that was already met is reported as a success at once, so the
                // objective can finish inside Begin.
                if (alreadySuceeded)
                {
                    objectiveConditions[x].ConditionSuccess.Invoke();
                }
            }
        }

        MissionEvents.NewObjectiveBegin();
    }

    public void UpdateObjective()
    {
        if (active)
        {
            for (int i = 0; i < objectiveConditions.Length; i++)
            {
                if (objectiveConditions[i] != null)
                {
                    objectiveConditions[i].UpdateCondition();
                }
            }
        }
    }

    protected void OnConditionSuccess()
    {
        // The array was sized from ObjectiveConditionData in Begin, so both counts match. Every
        // condition is unhooked and stopped before the result is reported, which keeps the others
        // from firing again for a finished objective.
        for (int i = 0; i < ObjectiveConditionData.Count; i++)
        {
            if (objectiveConditions[i] != null)
            {
                objectiveConditions[i].ConditionSuccess -= OnConditionSuccess;
                objectiveConditions[i].ConditionFail -= OnConditionFail;
                objectiveConditions[i].Stop();
            }
        }

        if (ObjectiveSuccess != null)
        {
            ObjectiveSuccess.Invoke();
        }
    }

    protected void OnConditionFail()
    {
        for (int i = 0; i < ObjectiveConditionData.Count; i++)
        {
            if (objectiveConditions[i] != null)
            {
                objectiveConditions[i].ConditionSuccess -= OnConditionSuccess;
                objectiveConditions[i].ConditionFail -= OnConditionFail;
                objectiveConditions[i].Stop();
            }
        }

        if (ObjectiveFail != null)
        {
            ObjectiveFail.Invoke();
        }
    }
}
