/*
 * Relays the static mission outcome events to UnityEvents assigned in the inspector: completion
 * invokes OnVictory, failure invokes OnDefeat and abort invokes OnAbort, each only while this
 * component is enabled.
 */
using UnityEngine;
using UnityEngine.Events;

public class MissionEndStatusEvent : MonoBehaviour
{
    public UnityEvent OnVictory;
    public UnityEvent OnDefeat;
    public UnityEvent OnAbort;

    private void OnEnable()
    {
        MissionEvents.OnMissionComplete += Victory;
        MissionEvents.OnMissionFail += Fail;
        MissionEvents.OnAbort += Abort;
    }

    private void Abort()
    {
        // The null checks cover a field that was left unassigned.
        if(OnAbort != null)
        {
            OnAbort.Invoke();
        }
    }

    void Fail()
    {
        if (OnDefeat != null)
        {
            OnDefeat.Invoke();
        }
    }

    void Victory()
    {
        if (OnVictory != null)
        {
            OnVictory.Invoke();
        }
    }

    private void OnDisable()
    {
        MissionEvents.OnMissionComplete -= Victory;
        MissionEvents.OnMissionFail -= Fail;
        MissionEvents.OnAbort -= Abort;
    }
}
