/*
 * Invokes the inspector-assigned OnStart event whenever the static mission-begin event fires while
 * this component is enabled.
 */
using UnityEngine;
using UnityEngine.Events;

public class MissionStatusEvent : MonoBehaviour
{
    public UnityEvent OnStart;

    private void OnEnable()
    {
        MissionEvents.OnMissionBegin += Begin;
    }

    void Begin()
    {
        if(OnStart != null)
        {
            OnStart.Invoke();
        }
    }

    private void OnDisable()
    {
        MissionEvents.OnMissionBegin -= Begin;
    }
}
