/*
 * ObjectiveConditionData holds serialized settings whose fields cover every kind of condition.
 * ObjectiveCondition is the abstract base that all conditions share. It keeps active and complete
 * flags, a local success/fail pair for the condition's own objective, and a global pair that
 * wrapping GlobalCondition instances subscribe to. It also keeps an indexed callback for progress
 * updates. Begin marks a condition active; Stop marks it complete and inactive whatever the
 * outcome.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;

[System.Serializable]
public class ObjectiveConditionData
{
    [SerializeField]
    public ConditionType ConditionType;
    public MissionDestructibles[] Destructibles;
    public uint RequiredTargets;

    public uint[] GroupRequiredTargets;
    /// <summary>
    /// When true, GroupRequiredTargets gives one requirement per entry of Destructibles instead of
    /// the single RequiredTargets total.
    /// </summary>
    public bool UseSeperateRequiredTargets = false;
    public Transform Destination;
    public float TimeLimit;
    /// <summary>
    /// Chooses whether an expired time limit counts as success or as failure.
    /// </summary>
    public bool SuccessOnZero;
    public string SpawnerTag;
    public int GlobalIndex;

    //EFFECT OBJECTIVES
    public GameObject[] EnableGameObjects;

    //EFFECTS
    public string ObjectiveDescriptionKey;
}

public abstract class ObjectiveCondition
{
    protected bool _active;
    protected bool _complete;

    public bool Active { get { return _active; } }
    public bool Complete { get { return _complete; } }

    /// <summary>
    /// The local pair reports to this condition's own objective; the global pair is what
    /// GlobalCondition listens to.
    /// </summary>
    public System.Action ConditionFail;
    public System.Action ConditionSuccess;
    public System.Action GlobalConditionSuccess;
    public System.Action GlobalConditionFail;

    private int conditionIndex;

    public System.Action<int> OnConditionUpdated;

    public virtual void Awake()
    {
        OnConditionUpdated = null;
    }

    public virtual void Begin()
    {
        _active = true;
    }

    public virtual void Stop()
    {
        // Stop marks the condition complete whether it succeeded, failed or was simply halted.
        _complete = true;
        _active = false;
    }

    public virtual void UpdateCondition()
    {
        if (!_active)
            return;
    }

    /// <summary>
    /// The stored index is passed back on every ConditionChanged, so one callback can serve several
    /// conditions.
    /// </summary>
    public virtual void SetConditionUpdatedCallback(System.Action<int> cb, int index)
    {
        conditionIndex = index;
        OnConditionUpdated = cb;
    }

    protected virtual void ConditionChanged()
    {
        if (OnConditionUpdated != null)
        {
            OnConditionUpdated(conditionIndex);
        }
    }

    /// <summary>
    /// Number of progress lines a condition reports. The base returns 1 even though its prefix and
    /// suffix lists are empty.
    /// </summary>
    public virtual int GetConditionAmount()
    {
        return 1;
    }

    public virtual List<string> GetPrefixes()
    {
        return new List<string>();
    }

    public virtual List<string> GetSuffix()
    {
        return new List<string>();
    }

}
