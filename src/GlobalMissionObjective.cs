/*
 * Turns serialized condition data into live objective conditions. The constructor only stores the
 * data list; Begin creates one condition per entry, chosen by its ConditionType, and then marks
 * the objective active, so no conditions exist before Begin runs.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class GlobalMissionObjective : MissionObjective
{
    public GlobalMissionObjective(List<ObjectiveConditionData> _globalConditions)
    {
        ObjectiveConditionData = _globalConditions;
    }

    public void Begin()
    {
        // The array matches the data count one to one; a ConditionType with no case below leaves
        // its slot null.
        objectiveConditions = new ObjectiveCondition[ObjectiveConditionData.Count];
        for (int i = 0; i < ObjectiveConditionData.Count; i++)
        {
            switch (ObjectiveConditionData[i].ConditionType)
            {
                case ConditionType.DestroyTargets:
                    // Destroy conditions receive the destructibles with their required counts,
                    // whether separate counts are used, and the group settings.
                    objectiveConditions[i] = new DestroyTargetsCondition(ObjectiveConditionData[i].Destructibles, ObjectiveConditionData[i].RequiredTargets, ObjectiveConditionData[i].UseSeperateRequiredTargets, ObjectiveConditionData[i].GroupRequiredTargets);
                    break;
                case ConditionType.ReachDestination:
                    objectiveConditions[i] = new ReachDestinationCondition(ObjectiveConditionData[i].Destination);
                    break;
                case ConditionType.ProtectTargets:
                    objectiveConditions[i] = new ProtectTargetsCondition(ObjectiveConditionData[i].Destructibles, ObjectiveConditionData[i].RequiredTargets);
                    break;
                case ConditionType.TimeLimit:
                    objectiveConditions[i] = new TimeLimitCondition(ObjectiveConditionData[i].TimeLimit, ObjectiveConditionData[i].SuccessOnZero);
                    break;
                case ConditionType.EnableGameObjects:
                    objectiveConditions[i] = new EnableGameObjectsCondition(ObjectiveConditionData[i].EnableGameObjects,ObjectiveConditionData[i].ObjectiveDescriptionKey);
                    break;
            }
        }
        active = true;
    }
}
