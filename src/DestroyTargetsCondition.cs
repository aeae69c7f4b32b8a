/*
 * Tracks a destroy-targets objective and counts destroyed items either as one shared pool or
 * separately for each group. The constructor flattens every group's items into one array and
 * registers each item with EventManager. It seeds the counts from items the groups already report
 * as destroyed, and it hooks convoy groups' arrival events. Begin subscribes to enemy kills and
 * checks the counts straight away. OnTargetKilled updates the counts and raises success through
 * TargetsDestroyed once the requirement is met, while enough convoy arrivals raise the fail
 * actions instead. GetPrefixes and GetSuffix build one label and one coloured progress string per
 * group, or a single pair in pooled mode.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class DestroyTargetsCondition : ObjectiveCondition
{
    /// <summary>
    /// Flat list of every item from all groups, used for pooled kill matching and to check which
    /// convoy arrivals belong to this condition.
    /// </summary>
    protected Transform[] targets;

    public readonly uint requiredTargets;
    public uint destroyedTargets { get; protected set; }

    public readonly uint[] groupRequiredTargets;
    public uint[] groupDestroyedTargets { get; protected set; }

    public readonly MissionDestructibles[] destructibles;
    public readonly bool useSeperateRequiredTargets;

    /// <summary>
    /// Counts arrivals reported by convoy groups and is never reset.
    /// </summary>
    uint destinationReachedTargets;
    public uint DestinationReachedTargets { get { return destinationReachedTargets; } }

    /// <summary>
    /// When separate requirements are used, _groupRequiredTargets is read in parallel with
    /// _destructibles by index, so it needs at least as many entries as there are groups.
    /// </summary>
    public DestroyTargetsCondition(MissionDestructibles[] _destructibles, uint _requiredTargets, bool _useSeperateRequiredTargets, uint[] _groupRequiredTargets)
    {
        requiredTargets = _requiredTargets;
        groupRequiredTargets = _groupRequiredTargets;
        useSeperateRequiredTargets = _useSeperateRequiredTargets;

        destructibles = _destructibles;
        List<Transform> _targets = new List<Transform>();
        destroyedTargets = 0;
        // Seeding from DestroyedItems means items destroyed before this object was built still
        // count toward progress.
        groupDestroyedTargets = new uint[_destructibles.Length];

        for (int i = 0; i < _destructibles.Length; i++)
        {
            destroyedTargets += _destructibles[i].DestroyedItems;
            groupDestroyedTargets[i] = _destructibles[i].DestroyedItems;

            for (int n = 0; n < _destructibles[i].DestructibleItems.Length; n++)
            {
                _targets.Add(_destructibles[i].DestructibleItems[n]);
                EventManager.RegisterTargetEnemy(_destructibles[i].DestructibleItems[n]);
            }

            if (_destructibles[i] is ConvoyObjective)
            {
                ConvoyObjective convoyObjective = _destructibles[i] as ConvoyObjective;
                // The handler is attached here, not in Begin, and it has no active check, so
                // arrivals are counted whether or not the condition has begun.
                convoyObjective.TargetsReachedDestinationChanged += TargetsReachedDestination;
            }
        }

        targets = _targets.ToArray();
    }

    public override void Begin()
    {
        // The handler is added before the initial check; if that check already succeeds,
        // TargetsDestroyed removes it again.
        EventManager.OnEnemyKilled += OnTargetKilled;
        base.Begin();

        if (useSeperateRequiredTargets)
        {
            bool complete = true;

            for (int i = 0; i < destructibles.Length; i++)
            {
                // complete stays true only if every group meets its own requirement. For example,
                // destroyed {2,1} against required {2,2} gives false.
                complete = groupDestroyedTargets[i] < groupRequiredTargets[i] ? false : complete;
            }

            if (complete)
                TargetsDestroyed();
        }
        else
        {
            // Pooled mode: if 3 items were already destroyed and 3 are required, success fires as
            // soon as the condition begins.
            if (destroyedTargets >= requiredTargets)
                TargetsDestroyed();
        }
    }

    public override void Stop()
    {
        EventManager.OnEnemyKilled -= OnTargetKilled;
        base.Stop();
    }

    void TargetsReachedDestination(Transform target)
    {
        // FirstOrDefault yields null when no stored target matches, so arrivals of unrelated
        // transforms are ignored.
        if (targets.FirstOrDefault((x) => { return x == target; }) == null)
        {
            return;
        }

        destinationReachedTargets++;

        // Arrivals are compared against the kill requirement. With requiredTargets 2, the second
        // matching arrival raises the global and then the local fail action.
        if (destinationReachedTargets >= (int)requiredTargets)
        {
            if (GlobalConditionFail != null)
            {
                GlobalConditionFail();
            }

            if (ConditionFail != null)
            {
                ConditionFail();
            }
        }
    }

    void OnTargetKilled(Transform targetTransform)
    {
        // Kills reported while inactive are ignored.
        if (!_active)
            return;

        if (useSeperateRequiredTargets)
        {
            for (int i = 0; i < destructibles.Length; i++)
            {
                for (int n = 0; n < destructibles[i].DestructibleItems.Length; n++)
                {
                    // A kill matching an item in group i raises that group's count and notifies
                    // the update callback with this condition's index.
                    if (targetTransform == destructibles[i].DestructibleItems[n])
                    {
                        groupDestroyedTargets[i]++;
                        ConditionChanged();
                    }
                }
            }

            // Completion is re-evaluated after every enemy kill while active, including kills that
            // matched no group.
            bool complete = true;

            for (int i = 0; i < destructibles.Length; i++)
            {
                complete = groupDestroyedTargets[i] < groupRequiredTargets[i] ? false : complete;
            }

            if (complete)
                TargetsDestroyed();
        }
        else
        {
            for (int i = 0; i < targets.Length; i++)
            {
                if (targetTransform == targets[i])
                {
                    destroyedTargets++;
                    ConditionChanged();

                    // With requiredTargets 3, the third matching kill raises success.
                    if (destroyedTargets >= requiredTargets)
                        TargetsDestroyed();
                }
            }
        }
    }

    void TargetsDestroyed()
    {
        // Unsubscribing here stops any further kill counting once success has been raised.
        EventManager.OnEnemyKilled -= OnTargetKilled;

        if (GlobalConditionSuccess != null)
        {
            GlobalConditionSuccess();
        }

        if (ConditionSuccess != null)
        {
            ConditionSuccess();
        }
    }

    public override int GetConditionAmount()
    {
        // Number of progress lines, matching the counts returned by GetPrefixes and GetSuffix.
        return useSeperateRequiredTargets ? destructibles.Length : 1;
    }

    public override List<string> GetPrefixes()
    {
        List<string> str = new List<string>();

        if (useSeperateRequiredTargets)
        {
            for (int i = 0; i < destructibles.Length; i++)
            {
                // One line per group: its description, or the localized default without one.
                str.Add(destructibles[i].Description == string.Empty ? I2.Loc.ScriptLocalization.Get("Objectives/Destroy Enemies") + " " : destructibles[i].Description + " ");
            }
        }
        else
        {
            string s = string.Empty;

            // Pooled mode labels the objective with the first group's description only, so at
            // least one group must exist.
            if (destructibles[0].Description == string.Empty)
            {
                s = I2.Loc.ScriptLocalization.Get("Objectives/Destroy Enemies") + " ";
            }
            else
            {
                s = destructibles[0].Description + " ";
            }

            str.Add(s);
        }

        return str;
    }

    public override List<string> GetSuffix()
    {
        List<string> str = new List<string>();

        if (useSeperateRequiredTargets)
        {
            for (int i = 0; i < groupRequiredTargets.Length; i++)
            {
                string s = groupDestroyedTargets[i] >= groupRequiredTargets[i] ? "<color=green>" : "<color=orange>";
                // The displayed count is capped at the requirement. With 5 kills against 3
                // required, this shows 3/3 in green.
                str.Add(string.Concat(s, Mathf.Min(groupDestroyedTargets[i], groupRequiredTargets[i]), "/", groupRequiredTargets[i], "</color>"));
            }
        }
        else
        {
            string s = destroyedTargets >= requiredTargets ? "<color=green>" : "<color=orange>";
            str.Add(string.Concat(s, Mathf.Min(destroyedTargets, requiredTargets), "/", requiredTargets, "</color>"));
        }

        return str;
    }
}
