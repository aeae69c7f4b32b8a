/// <summary>
/// Static event hub that links missions, objectives and spawners without direct references. Each
/// raise method invokes its event only when it has subscribers, so raising an event with none does
/// nothing. Mission raises the begin, objective, complete, fail and data events and listens for
/// external fail and complete requests. SpawnerObjective listens for objective completion and
/// raises the clear-condition event. Static events keep their subscribers until those unsubscribe,
/// and both classes detach in OnDisable.
/// </summary>
public class MissionEvents
{
    public delegate void Event();
    public static event Event OnMissionComplete, OnObjectiveComplete, OnMissionFail, OnMissionBegin, OnNewObjectiveBegin;
    public static event Event OnExternalFailMission, OnExternalCompleteMission;

    public delegate void GenericDelegate<T>(T item);
    public static event GenericDelegate<Mission.MissionData> OnRegisterMissionData;

    public delegate void GenericDoubleDelegate<T, Y>(T item1, Y item2);

    public delegate T ReturnDelegate<T>(T item);

    public static event Event OnAbort;
    public static event Event OnClearEnableGameObjectsCondition;

    public static void AbortMission()
    {
        if (OnAbort != null)
        {
            OnAbort();
        }
    }

    public static void MissionComplete()
    {
        if (OnMissionComplete != null)
        {
            OnMissionComplete();
        }
    }

    public static void ObjectiveComplete()
    {
        if (OnObjectiveComplete != null)
        {
            OnObjectiveComplete();
        }
    }

    public static void MissionFail()
    {
        if (OnMissionFail != null)
        {
            OnMissionFail();
        }
    }

    public static void MissionBegin()
    {
        if (OnMissionBegin != null)
        {
            OnMissionBegin();
        }
    }

    public static void NewObjectiveBegin()
    {
        if (OnNewObjectiveBegin != null)
        {
            OnNewObjectiveBegin();
        }
    }

    /// <summary>
    /// Mission handles this the same way as the player being killed: the mission fails.
    /// </summary>
    public static void ExternalFailMission()
    {
        if (OnExternalFailMission != null)
        {
            OnExternalFailMission();
        }
    }

    /// <summary>
    /// Mission answers by completing every remaining objective in turn.
    /// </summary>
    public static void ExternalCompleteMission()
    {
        if (OnExternalCompleteMission != null)
        {
            OnExternalCompleteMission();
        }
    }

    public static void RegisterMissionData(Mission.MissionData missionData)
    {
        if (OnRegisterMissionData != null)
        {
            OnRegisterMissionData(missionData);
        }
    }

    public static void ClearEnableGameObjectsCondition()
    {
        if (OnClearEnableGameObjectsCondition != null)
        {
            OnClearEnableGameObjectsCondition();
        }
    }
}
