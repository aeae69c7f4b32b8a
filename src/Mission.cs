/*
 * Runs one mission as a fixed sequence of objectives on a Unity object. Start registers the
 * localized title, description and three reward tiers through MissionEvents, begins the shared
 * global conditions, then starts the first objective; Update ticks the current objective and the
 * global conditions while active. Each objective reports back through its ObjectiveSuccess or
 * ObjectiveFail action. On success the objective is unhooked and the next one starts, and after
 * the last one MissionComplete is raised. Any failure raises MissionFail. External events and
 * player death can fail or finish the mission at any time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using UnityEngine;

public class Mission : MonoBehaviour
{
    public Action ObjectiveSuccess;

    [SerializeField]
    protected MissionDataObject Data;

    private GlobalMissionObjective globalObjective;
    public int CurrentObjectiveIndex { get; protected set; }
    [SerializeField]
    protected uint MissionNumber = 1;

    [SerializeField]
    protected List<MissionObjective> Objectives = new List<MissionObjective>();
    [SerializeField]
    protected List<ObjectiveConditionData> GlobalConditions = new List<ObjectiveConditionData>();

    /// <summary>
    /// True from Start until the mission completes or fails; it gates Update, fail handling and the
    /// forced-completion loop.
    /// </summary>
    bool active = false;
    /// <summary>
    /// Returns null once every objective is done, because the index has then moved past the end of
    /// the list.
    /// </summary>
    public MissionObjective CurrentMissionObjective
    {
        get
        {
            if (CurrentObjectiveIndex < Objectives.Count)
                return Objectives[CurrentObjectiveIndex];
            else return null;
        }
    }

    #region Getters

    public int TotalObjectives
    {
        get
        {
            if (Objectives == null) return 0;

            return Objectives.Count;
        }
    }

    public int GetMissionNumber
    {
        get
        {
            return (int)MissionNumber;
        }
    }
    #endregion

    #region Events

    void OnEnable()
    {
        EventManager.OnPlayerKilled += MissionEvents_OnExternalFailMission;
        MissionEvents.OnExternalFailMission += MissionEvents_OnExternalFailMission;
        MissionEvents.OnExternalCompleteMission += MissionEvents_OnCompleteMission;

        EventManager.OnRequestDifficulty += EventManager_OnRequestDifficulty;
    }

    void OnDisable()
    {
        EventManager.OnPlayerKilled -= MissionEvents_OnExternalFailMission;
        MissionEvents.OnExternalFailMission -= MissionEvents_OnExternalFailMission;
        MissionEvents.OnExternalCompleteMission -= MissionEvents_OnCompleteMission;

        EventManager.OnRequestDifficulty -= EventManager_OnRequestDifficulty;
    }

    void MissionEvents_OnExternalFailMission()
    {
        OnObjectiveFail();
    }

    void MissionEvents_OnCompleteMission()
    {
        // Each OnObjectiveSuccess call advances one objective and starts the next, so looping
        // until active clears runs through every remaining objective in order and ends with
        // MissionComplete.
        while (active)
        {
            OnObjectiveSuccess();
        }
    }

    /// <summary>
    /// The multiplier starts at 1 and changes only when DifficultyModifiers has an entry for the
    /// current difficulty. It then becomes 1 plus the base modifier plus a per-ship term for how
    /// far the current ship index is from TargetShip, floored at 0.5. Example: base 0, target ship
    /// 3, current ship 5 and IncreasePerHigherShip 0.1 give 1 + 0 + 0.1 × 2 = 1.2.
    /// </summary>
    float EventManager_OnRequestDifficulty()
    {
        float result = 1;

        int Difficulty = LoadInScenes.Instance.Difficulty;

        if (this.Data.DifficultyModifiers.Count > Difficulty)
        {
            var diff = this.Data.DifficultyModifiers[Difficulty];

            result += diff.BaseDifficultyModifier;
            int difference = WelbeVel.Singleton<Account>.Instance.CurrentShipIndex - diff.TargetShip;

            if (difference < 0)
            {
                result += diff.IncreasePerLowerShip * Mathf.Abs(difference);
            }
            else
            {
                result += diff.IncreasePerHigherShip * difference;
            }

            result = Mathf.Max(result, 0.5f);
        }

        return result;
    }
    #endregion
    void Start()
    {
        string title;

        // An empty localisation ID falls back to the raw SubTitle text; otherwise the ID is looked
        // up through I2 Localization.
        if (string.IsNullOrEmpty(this.Data.TitleLocalisationID)) title = this.Data.SubTitle;
        else title = ScriptLocalization.Get(this.Data.TitleLocalisationID);

        string description;

        if (string.IsNullOrEmpty(this.Data.DescriptionLocalisationID)) description = this.Data.Description;
        else description = ScriptLocalization.Get(this.Data.DescriptionLocalisationID);

        MissionEvents.RegisterMissionData
        (
            new MissionData
            (
                title,
                description,
                MissionNumber,
                new MissionReward(Data.EasyMoneyReward, Data.EasyGoldReward),
                new MissionReward(Data.MediumMoneyReward, Data.MediumGoldReward),
                new MissionReward(Data.HardMoneyReward, Data.HardGoldReward)
            )
        );

        CurrentObjectiveIndex = 0;

        // Global conditions are begun before the first objective because a SubscribeToGlobal
        // condition reads them, and may start them, inside MissionObjective.Begin.
        globalObjective = new GlobalMissionObjective(GlobalConditions);
        globalObjective.Begin();

        // This is set before the first objective starts so that a fail reported while it begins is
        // not ignored. It also means a completion during Begin, which clears active, is not undone
        // afterwards.
        active = true;

        StartCurrentObjective();

        MissionEvents.MissionBegin();
    }
    void Update()
    {
        if (active)
        {
            Objectives[CurrentObjectiveIndex].UpdateObjective();
            globalObjective.UpdateObjective();
        }
    }
    /// <summary>
    /// Hooked before Begin, so an objective already met or lost as it begins still ends in turn.
    /// </summary>
    void StartCurrentObjective()
    {
        Objectives[CurrentObjectiveIndex].ObjectiveSuccess += OnObjectiveSuccess;
        Objectives[CurrentObjectiveIndex].ObjectiveFail += OnObjectiveFail;
        Objectives[CurrentObjectiveIndex].Begin(ref globalObjective);
    }
    void OnObjectiveSuccess()
    {
        // Unhooks the finished objective before the index moves, so the handlers come off the
        // right objective and it cannot report again.
        Objectives[CurrentObjectiveIndex].ObjectiveSuccess -= OnObjectiveSuccess;
        Objectives[CurrentObjectiveIndex].ObjectiveFail -= OnObjectiveFail;

        CurrentObjectiveIndex++;

        if (CurrentObjectiveIndex < Objectives.Count)
        {
            // The index was already incremented, so after the first objective (index 0) this logs
            // OBJECTIVE 1 COMPLETE, a one-based count of finished objectives.
            Debug.Log("OBJECTIVE " + (CurrentObjectiveIndex).ToString() + " COMPLETE");
            MissionEvents.ObjectiveComplete();
            // Starting the next objective may call back into this method at once if that objective
            // is already met, nesting the calls.
            StartCurrentObjective();
        }
        else
        {
            Debug.Log("MISSION COMPLETE");
            active = false;
            MissionEvents.MissionComplete();
        }

        if (ObjectiveSuccess != null)
        {
            ObjectiveSuccess.Invoke();
        }
    }
    /// <summary>
    /// Failing any objective ends the whole mission and stops updates; once the mission has ended
    /// nothing fails it again.
    /// </summary>
    void OnObjectiveFail()
    {
        if (!active) return;

        Objectives[CurrentObjectiveIndex].ObjectiveSuccess -= OnObjectiveSuccess;
        Objectives[CurrentObjectiveIndex].ObjectiveFail -= OnObjectiveFail;

        Debug.Log("MISSION FAIL");
        MissionEvents.MissionFail();
        active = false;
    }

    /// <summary>
    /// Collects one SpawnerTag per condition, global conditions first and then each objective's
    /// conditions in order; duplicates and empty tags are kept as they are.
    /// </summary>
    public string[] GetSpawnerTags()
    {
        List<string> tags = new List<string>();

        for (int i = 0; i < GlobalConditions.Count; i++)
        {
            tags.Add(GlobalConditions[i].SpawnerTag);
        }

        for (int o = 0; o < Objectives.Count; o++)
        {
            for (int c = 0; c < Objectives[o].ObjectiveConditionData.Count; c++)
            {
                tags.Add(Objectives[o].ObjectiveConditionData[c].SpawnerTag);
            }
            
        }

        return tags.ToArray();
    }

    [System.Serializable]
    public class MissionReward
    {
        [SerializeField]
        public int SoftCurrencyReward;
        [SerializeField]
        public int HardCurrencyReward;

        public MissionReward() { }

        public MissionReward(int soft, int hard)
        {
            SoftCurrencyReward = soft;
            HardCurrencyReward = hard;
        }
    }

    /// <summary>
    /// Read-only snapshot of the mission's display text and rewards, sent to listeners by
    /// RegisterMissionData; the Medium amounts from the data object become NormalReward.
    /// </summary>
    public class MissionData
    {
        public readonly string MissionTitle;
        public readonly string MissionDescription;
        public readonly uint MissionNumber;
        public readonly MissionReward EasyReward;
        public readonly MissionReward NormalReward;
        public readonly MissionReward HardReward;

        public MissionData(string missionTitle, string missionDescription, uint missionNumber, 
            MissionReward easyReward, MissionReward normalReward, MissionReward hardReward)
        {
            this.MissionTitle = missionTitle;
            this.MissionDescription = missionDescription;
            this.MissionNumber = missionNumber;
            this.EasyReward = easyReward;
            this.NormalReward = normalReward;
            this.HardReward = hardReward;
        }

        /// <summary>
        /// Maps difficulty 0, 1 and 2 to the easy, normal and hard reward; any other value gets a
        /// fresh zero reward, never null.
        /// </summary>
        public MissionReward GetDifficultyReward(int difficulty)
        {
            switch (difficulty)
            {
                case 0:
                    return this.EasyReward;
                case 1:
                    return this.NormalReward;
                case 2:
                    return this.HardReward;
            }
            return new MissionReward();
        }
    }
}
