/*
 * Tracks a protect objective. It fails when the number of surviving protected items drops below
 * the requirement, and it succeeds when enough of them reach a convoy destination. The constructor
 * flattens every group's items and works out how many are still alive. Begin listens to both ally
 * and enemy kills and fails at once if too few are already alive. OnTargetKilled decrements the
 * count and raises the fail actions through TargetsDestroyed, while convoy arrivals raise the
 * success actions.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class ProtectTargetsCondition : ObjectiveCondition
{
    protected Transform[] targets;

    public readonly uint requiredAliveTargets;
    /// <summary>
    /// Example: 5 items with 1 already destroyed gives 4 alive at construction.
    /// </summary>
    public uint aliveTargets { get; protected set; }

    uint destinationReachedTargets;
    public uint DestinationReachedTargets { get { return destinationReachedTargets; } }

    public readonly MissionDestructibles[] destructibles;
    int groupAmount;

    public ProtectTargetsCondition(MissionDestructibles[] _destructibles, uint _requiredTargets)
    {
        requiredAliveTargets = _requiredTargets;

        List<Transform> _targets = new List<Transform>();
        uint destroyedTargets = 0;

        for (int i = 0; i < _destructibles.Length; i++)
        {
            destroyedTargets += _destructibles[i].DestroyedItems;

            for (int n = 0; n < _destructibles[i].DestructibleItems.Length; n++)
            {
                _targets.Add(_destructibles[i].DestructibleItems[n]);
            }

            if (_destructibles[i] is ConvoyObjective)
            {
                ConvoyObjective convoyObjective = _destructibles[i] as ConvoyObjective;
                // The arrival handler is attached at construction, but it ignores arrivals until
                // the condition is active.
                convoyObjective.TargetsReachedDestinationChanged += TargetsReachedDestination;
            }
        }

        targets = _targets.ToArray();
        // Alive count is the total number of items minus those the groups already report as
        // destroyed.
        aliveTargets = (uint)targets.Length - destroyedTargets;

        destructibles = _destructibles;
        groupAmount = _destructibles.Length;
    }

    public override void Begin()
    {
        EventManager.OnAllyKilled += OnTargetKilled;
        // Both kill events are counted, so a protected item is tracked whichever side reports its
        // death.
        EventManager.OnEnemyKilled += OnTargetKilled;
        base.Begin();

        // The comparison is strict. With 3 required, 3 alive passes and 2 alive fails at once.
        if (aliveTargets < requiredAliveTargets)
            TargetsDestroyed();
    }

    public override void Stop()
    {
        EventManager.OnAllyKilled -= OnTargetKilled;
        EventManager.OnEnemyKilled -= OnTargetKilled;
        base.Stop();
    }

    void TargetsReachedDestination(Transform target)
    {
        if (!_active)
            return;

        if (targets.FirstOrDefault((x) => { return x == target; }) == null)
        {
            return;
        }

        destinationReachedTargets++;

        // With 3 required, the third matching arrival raises the global and then the local success
        // action.
        if (destinationReachedTargets >= (int)requiredAliveTargets)
        {
            if (GlobalConditionSuccess != null)
            {
                GlobalConditionSuccess();
            }

            if (ConditionSuccess != null)
            {
                ConditionSuccess();
            }
        }
    }

    void OnTargetKilled(Transform targetTransform)
    {
        if (!_active)
            return;
        
        for (int i = 0; i < targets.Length; i++)
        {
            // Destroyed Unity objects compare equal to null, so items already removed from the
            // scene are skipped.
            if (targets[i] == null)
                continue;
            if (targets[i].transform == targetTransform)
            {
                aliveTargets--;
                ConditionChanged();

                // With 3 required, the kill that takes the alive count from 3 to 2 raises failure.
                if (aliveTargets < requiredAliveTargets)
                    TargetsDestroyed();
            }
        }
    }

    void TargetsDestroyed()
    {
        // Only the ally-kill subscription is removed here; the enemy-kill subscription stays until
        // Stop.
        EventManager.OnAllyKilled -= OnTargetKilled;

        if (GlobalConditionFail != null)
        {
            GlobalConditionFail();
        }

        if (ConditionFail != null)
        {
            ConditionFail();
        }
    }

    public override int GetConditionAmount()
    {
        return groupAmount;
    }

    public override List<string> GetPrefixes()
    {
        List<string> str = new List<string>();

        string s = string.Empty;

        // Label precedence is the localized ID of the first group, then its plain description,
        // then a default localized key. The default has no trailing space.
        if (!string.IsNullOrEmpty(destructibles[0].LocalisedID))
        {
            s = I2.Loc.ScriptLocalization.Get(destructibles[0].LocalisedID) + " ";
        }

        if (!string.IsNullOrEmpty(destructibles[0].Description) && string.IsNullOrEmpty(s))
        {
            s = destructibles[0].Description + " ";
        }

        if (string.IsNullOrEmpty(s))
        {
            s = I2.Loc.ScriptLocalization.Get("Objectives/Protect Targets Objective");
        }

        str.Add(s);

        return str;
    }

    public override List<string> GetSuffix()
    {
        List<string> str = new List<string>();

        // The display is capped at the requirement. 5 alive of 3 shows 3/3 in green, and 2 alive
        // shows 2/3 in orange.
        string s = aliveTargets >= requiredAliveTargets ? "<color=green>" : "<color=orange>";
        str.Add(string.Concat(s, Mathf.Min(aliveTargets, requiredAliveTargets), "/", requiredAliveTargets, "</color>"));

        return str;
    }
}
