/*
 * Counts down from a fixed limit by frame time on each UpdateCondition. At zero it raises the
 * global and local success actions or fail actions, chosen by successOnZero, and clamps the time
 * to zero. Every call notifies the update callback so the display refreshes. The suffix shows the
 * remaining time as minutes and seconds, in red below 15 seconds.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TimeLimitCondition : ObjectiveCondition
{
    protected readonly float timeLimit;
    protected readonly bool successOnZero;
    protected float remainingTime;

    public float RemainingTime { get { return remainingTime; } }

    public TimeLimitCondition(float _timeLimit, bool _successOnZero)
    {
        timeLimit = _timeLimit;
        successOnZero = _successOnZero;
    }

    public override void Begin()
    {
        // The countdown restarts from the full limit on every Begin.
        remainingTime = timeLimit;
        base.Begin();
    }

    public override void Stop()
    {
        base.Stop();
    }

    public override void UpdateCondition()
    {
        base.UpdateCondition();

        // Time.deltaTime is the last frame's duration, so the count tracks real seconds only when
        // this is called once per frame.
        remainingTime -= Time.deltaTime;

        if (remainingTime <= 0)
        {
            if (successOnZero && GlobalConditionSuccess != null)
            {
                GlobalConditionSuccess();
            }
            else if (!successOnZero && GlobalConditionFail != null)
            {
                GlobalConditionFail();
            }

            if (successOnZero && ConditionSuccess != null)
            {
                ConditionSuccess();
            }
            else if (!successOnZero && ConditionFail != null)
            {
                ConditionFail();
            }

            remainingTime = 0;
        }

        // Notifies listeners on every call, not only when the time runs out, so a timer display
        // updates each frame.
        ConditionChanged();
    }

    public override List<string> GetPrefixes()
    {
        return new List<string>() { I2.Loc.ScriptLocalization.Get("Objectives/Time Limit Objective") };
    }

    public override List<string> GetSuffix()
    {
        List<string> str = new List<string>();

        string s;
        DateTime t = new DateTime();
        // The remaining time is truncated to whole seconds. For example, 75.8 becomes 75 and is
        // shown as 01:15.
        t = t.AddSeconds((long)(RemainingTime));

        if (RemainingTime < 15)
        {
            s = " <color=red>" + string.Format("{0:D2}:{1:D2}", t.Minute, t.Second) + "</color>";
        }
        else
        {
            s = " <color=orange>" + string.Format("{0:D2}:{1:D2}", t.Minute, t.Second) + "</color>";
        }

        str.Add(s);
        return str;
    }
}
