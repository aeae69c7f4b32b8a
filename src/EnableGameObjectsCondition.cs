/*
 * Sets up an objective that activates a set of scene objects when it begins and succeeds when
 * MissionEvents raises its clear event. Its label is the stored description key, and its suffix is
 * empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnableGameObjectsCondition : ObjectiveCondition
{
    private GameObject[] enableGameObjects;

    public readonly string ObjectiveDescriptionKey;

    /// <summary>
    /// The key is returned unchanged as the prefix; it is not passed through localization here.
    /// </summary>
    public EnableGameObjectsCondition(GameObject[] _enableGameObjects, string objectiveDescriptionKey)
    {
        enableGameObjects = _enableGameObjects;
        ObjectiveDescriptionKey = objectiveDescriptionKey;
    }

    public override void Begin()
    {
        base.Begin();

        for (int i = 0; i < enableGameObjects.Length; i++)
        {
            enableGameObjects[i].SetActive(true);
        }

        // Stop removes this subscription, so the clear event only counts between Begin and Stop.
        MissionEvents.OnClearEnableGameObjectsCondition += OnClearEnableGameObjectsCondition;

    }

    public override void Stop()
    {
        base.Stop();
        MissionEvents.OnClearEnableGameObjectsCondition -= OnClearEnableGameObjectsCondition;
    }

    void OnClearEnableGameObjectsCondition()
    {
        // No null check here, so a ConditionSuccess handler must be attached before the clear
        // event fires.
        ConditionSuccess();
    }

    public override List<string> GetPrefixes()
    {
        return new List<string>() { ObjectiveDescriptionKey };
    }

    public override List<string> GetSuffix()
    {
        return new List<string>() { string.Empty };
    }
}
