/*
 * Tracks level progress as a persistent singleton: which levels are unlocked, which level is
 * current, and which difficulty each level has reached. Mission and campaign events raised through
 * EventManager update this state. Load reads saved values in Start, and each completion writes
 * them back to PlayerPrefs and SecurePlayerPrefs straight away. The static helpers map campaign
 * numbers to level numbers, and the unlock methods use them to find every level of the campaign
 * named by LoadInScenes.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelManager : MonoBehaviour {

    public const int LastLevelIndex = 39;

    /// <summary>
    /// Set by the first instance to wake; any later copy destroys its own GameObject instead.
    /// </summary>
    public static LevelManager Instance;

    /// <summary>
    /// Highest level the player may start, saved under "completedLevel"; it defaults to 1 and never
    /// rises past LastLevelIndex.
    /// </summary>
    int unlockedLevels;

    public int CurrentLevel {
        get {

            return currentLevel;
        }
    }

    int currentLevel = 1;

    /// <summary>
    /// Indexed directly by level number, so slot 0 is unused padding; a value of 0 means no
    /// difficulty is unlocked for that level.
    /// </summary>
    protected List<int> _difficultyUnlocked = new List<int>();

    public int UnlockedLevels {

        get {

            return unlockedLevels;

        }
    }

    /// <summary>
    /// Set to the mission just finished only if that mission and difficulty had never been
    /// completed before; -1 means no such completion.
    /// </summary>
    int lastNewCompletedLevel = -1;

    void Awake() {

        if(Instance != null) {

            Destroy(gameObject);

        } else {

            Instance = this;

            // Keeps the manager and its loaded progress alive across scene loads, so every scene
            // sees the same instance.
            DontDestroyOnLoad(Instance);

        }



    }

    void Start() {

        // Load runs in Start rather than Awake, so the saved values are read once per instance
        // after the duplicate check has run.
        Load();

    }

    void OnEnable() {

        // Handlers are attached while enabled and detached in OnDisable, so a disabled or
        // destroyed manager no longer reacts to events.
        EventManager.OnMissionComplete += EventManager_OnMissionComplete;

        EventManager.OnSetMission += EventManager_SetMission;

        EventManager.OnSetCampaign += EventManager_SetCampaign;

    }

    void OnDisable() {

        EventManager.OnMissionComplete -= EventManager_OnMissionComplete;

        EventManager.OnSetMission -= EventManager_SetMission;

        EventManager.OnSetCampaign -= EventManager_SetCampaign;
    }

    void EventManager_SetCampaign(int item)
    {
        // The item is a zero-based campaign index and selects that campaign's first level; for
        // example, item 2 becomes case 3, which gives level 11. Any item outside 0 to 6 leaves
        // currentLevel unchanged.
        switch (item + 1)
        {
            case 1:
                currentLevel = 1;
                break;
            case 2:
                currentLevel = 4;
                break;
            case 3:
                currentLevel = 11;
                break;
            case 4:
                currentLevel = 18;
                break;
            case 5:
                currentLevel = 25;
                break;
            case 6:
                currentLevel = 29;
                break;
            case 7:
                currentLevel = 36;
                break;
        }
    }

    public int GetDifficultyUnlocked(int level) {

        // Levels past the end of the list return 0, meaning nothing is unlocked; level must not be
        // negative, because a negative index throws.
        if(level < _difficultyUnlocked.Count) {

            return _difficultyUnlocked[level];
        }

        return 0;

    }


    protected void Load() {

        unlockedLevels = SecurePlayerPrefs.GetInt("completedLevel", 1);

        // An empty or unreadable stored string falls back to an empty list, so the list is never
        // null afterwards.
        _difficultyUnlocked = WelbeVel.Serialize.SerializeToString.XmlDeserializeFromString<List<int>>(PlayerPrefs.GetString("DifficultyUnlocked", string.Empty)) ?? new List<int>();
    }



    void EventManager_SetMission(int item) {

        currentLevel = item;

    }

    void EventManager_OnMissionComplete() {

        lastNewCompletedLevel = -1;

        // The key is read before it is set further down; reversing the order would make every
        // completion look like a repeat.
        if (PlayerPrefs.GetInt("Completed" + LoadInScenes.Instance.CurrentMission + "Difficulty" + LoadInScenes.Instance.Difficulty, 0) == 0)
        {
            
            lastNewCompletedLevel = LoadInScenes.Instance.CurrentMission;
        }


        // Only clearing the highest unlocked level opens the next one. For example, with 5
        // unlocked, finishing mission 5 saves 6, while finishing mission 3 leaves 5.
        if (LoadInScenes.Instance.CurrentMission == unlockedLevels && unlockedLevels < LevelManager.LastLevelIndex)
        {
            unlockedLevels++;
            SecurePlayerPrefs.SetInt("completedLevel", unlockedLevels);
            
        }

        PlayerPrefs.SetInt("Completed" + LoadInScenes.Instance.CurrentMission + "Difficulty" + LoadInScenes.Instance.Difficulty, 1);

        UnlockedDifficulty(LoadInScenes.Instance.CurrentMission, (DifficultyType)LoadInScenes.Instance.Difficulty);
        // Counts completions across sessions by adding one to the stored value each time.
        PlayerPrefs.SetInt("AskToRate", PlayerPrefs.GetInt("AskToRate", 0) + 1);

    }

    public void UnlockedDifficulty(int level, DifficultyType difficulty, bool forceUnlock = false) {
        
        // Does nothing unless the current mission ends its campaign, or forceUnlock is set. The
        // level argument is not read; the campaign comes from LoadInScenes.
        if (!IsLastLevelOfCampaign(LoadInScenes.Instance.CurrentMission, LoadInScenes.Instance.CurrentCampaign) && !forceUnlock)
        {
            return;
        }

        var campaignLevels = GetCampaignLevels(LoadInScenes.Instance.CurrentCampaign);

        for (int i = 0; i < campaignLevels.Length; i++) {

            // Pads with zeros until the level's own index exists. For example, a list of 5 entries
            // padded for level 10 grows to 11.
            if(campaignLevels[i] + 1 > _difficultyUnlocked.Count) {

                for (int j = _difficultyUnlocked.Count; j < campaignLevels[i] + 1; j++) {

                    _difficultyUnlocked.Add(0);

                }
            }

            if (campaignLevels[i] < _difficultyUnlocked.Count)
            {

                // Stored value is the difficulty plus one, so 0 means nothing unlocked for that
                // level; a lower difficulty never takes back a higher one.
                _difficultyUnlocked[campaignLevels[i]] = Mathf.Max(_difficultyUnlocked[campaignLevels[i]], (int)difficulty + 1);
                
            } else {

                Debug.LogError("Something went horribly wrong with saving difficulty");

            }

        }
        // The whole list is saved as XML after every call, even when the campaign has no levels.
        PlayerPrefs.SetString("DifficultyUnlocked", WelbeVel.Serialize.SerializeToString.XmlSerializeToString(_difficultyUnlocked));
    }

    public void UnlockedMissionDifficulty(int mission)
    {
        // Unlike UnlockedDifficulty, this raises the entry for one mission only and has no
        // last-level check.
        var campaignLevels = GetCampaignLevels(LoadInScenes.Instance.CurrentCampaign);

        for (int i = 0; i < campaignLevels.Length; i++)
        {

            if (campaignLevels[i] + 1 > _difficultyUnlocked.Count)
            {

                for (int j = _difficultyUnlocked.Count; j < campaignLevels[i] + 1; j++)
                {

                    _difficultyUnlocked.Add(0);

                }
            }

            if (campaignLevels[i] == mission)
            {
                if (campaignLevels[i] < _difficultyUnlocked.Count)
                {

                    // Adds one step per call and caps the value at 3; for example, 2 becomes 3 and
                    // 3 stays 3.
                    _difficultyUnlocked[campaignLevels[i]] = Mathf.Clamp(_difficultyUnlocked[campaignLevels[i]] + 1, 0, 3);

                }
                else
                {

                    Debug.LogError("Something went horribly wrong with saving difficulty");

                }
            }

        }
        // The list is saved even if the mission is not in the current campaign; then only the zero
        // padding has changed.
        PlayerPrefs.SetString("DifficultyUnlocked", WelbeVel.Serialize.SerializeToString.XmlSerializeToString(_difficultyUnlocked));
    }


    public bool DidJustComplete()
    {

        // Starts out false, because lastNewCompletedLevel begins at -1 and changes only inside the
        // mission-complete handler.
        if (LoadInScenes.Instance.CurrentMission == lastNewCompletedLevel)
        {

            return true;

        }

        return false;

    }

    public static bool IsLevelCompleted(int level = -1, int difficulty = -1) {
        // A negative argument stands for the current mission or difficulty from LoadInScenes.
        if(level < 0)
        {
            level = LoadInScenes.Instance.CurrentMission;
        }
        if(difficulty < 0)
        {
            difficulty = LoadInScenes.Instance.Difficulty;
        }

        // Reads the flag that the mission-complete handler writes as 1 for each finished mission
        // and difficulty pair.
        return PlayerPrefs.GetInt("Completed" + level + "Difficulty" + difficulty, 0) == 1;
    }

    public static bool IsLastLevelOfCampaign(int level, int campaign) {

        // Campaigns are numbered from 1, and each pair names the level that finishes that
        // campaign; any other pair returns false.
        if(campaign == 1 && level == 3) {

            return true;

        } else if (campaign == 2 && level == 10) {

            return true;

        } else if (campaign == 3 && level == 17) {

            return true;

        } else if (campaign == 4 && level == 24) {

            return true;

        } else if(campaign == 5 && level == 28) {

            return true;

        }
        else if (campaign == 6 && level == 35)
        {

            return true;

        }
        else if (campaign == 7 && level == LevelManager.LastLevelIndex)
        {

            return true;

        }


        return false;

    }

    public static bool IsLastLevel(int level) {

        // Any level at or beyond LastLevelIndex counts as last.
        if(level >= LevelManager.LastLevelIndex) {

            return true;

        }

        return false;

    }

    public static int[] GetCampaignLevels(int campaign) {

        // A new array is built on each call, so callers may change it freely.
        if(campaign == 1) {

            return new int[3] { 1, 2, 3 };

        } else if (campaign == 2) {
            return new int[7] { 4, 5, 6, 7, 8, 9, 10 };

        }
        else if (campaign == 3)
        {
            return new int[7] { 11, 12, 13, 14, 15, 16, 17 };
        }
        else if (campaign == 4)
        {
            return new int[7] { 18, 19, 20, 21, 22, 23, 24 };
        }
        else if (campaign == 5)
        {
            return new int[4] {25, 26, 27, 28 };
        }
        else if (campaign == 6)
        {
            return new int[7] { 29, 30, 31, 32, 33, 34, 35};
        }
        else if (campaign == 7)
        {
            return new int[7] {36, 37, 38,  LevelManager.LastLevelIndex, 40, 41, 42};
        }

        // An unknown campaign gives an empty array, so the loops in the unlock methods change
        // nothing.
        Debug.LogError("No campaign levels could be found");
        return new int[0];
    }

}
