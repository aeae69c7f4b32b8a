/*
 * Scene orchestrator for missions, endless mode and the menu. Event handlers record the chosen
 * campaign, mission and difficulty; the load methods unload stale scenes, queue a batch of async
 * loads in asyncOperators and start ProcessSceneLoading, which polls the batch each frame and sets
 * CanStartGame once all are done. StartGame then hides the loading screen, raises OnDoneHandler
 * and restores time scale. Each batch clears the shared asyncOperators list before adding to it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BehaviorDesigner.Runtime;
using DG.Tweening;
using System;
using WelbeVel;
using WelbeVel.Analytics;
using WelbeVel.LoadingScreen;
using UnityEngine.SceneManagement;

public class LoadInScenes : Singleton<LoadInScenes>
{
    public string selectedCampaign;
    public string selectedMission;
    [HideInInspector]
    public int Difficulty;

    public bool ShowAdvertisement = true;
    public bool ShowMissionScreen = false;
    public bool CanStartGame = false;

    [HideInInspector]
    public int CurrentMission { get; protected set; }
    [HideInInspector]
    public int CurrentCampaign { get; protected set; }
    public int CurrentLevel { get { return currentLevel; } }

    private int currentLevel;

    private List<AsyncOperation> asyncOperators = new List<AsyncOperation>();

    private int lastPlayedLevel = -1;
    private int lastPlayedCampaign = -1;

    protected override void Awake()
    {
        base.Awake();
        CurrentMission = 1;
        CurrentCampaign = 1;
    }

    void OnEnable()
    {
        EventManager.OnSetCampaign += EventManager_SetCampaign;
        EventManager.OnSetDifficulty += EventManager_SetDifficulty;
        EventManager.OnSetMission += EventManager_SetMission;
        EventManager.OnLoadNextMission += EventManager_LoadNextMission;
        EventManager.OnRestartMission += EventManager_RestartMission;
        EventManager.OnLoadMenu += EventManager_LoadMenu;
        EventManager.OnRestartEndless += EventManager_RestartEndless;
        CanStartGame = false;
    }
    void OnDisable()
    {
        EventManager.OnSetCampaign -= EventManager_SetCampaign;
        EventManager.OnSetDifficulty -= EventManager_SetDifficulty;
        EventManager.OnSetMission -= EventManager_SetMission;
        EventManager.OnLoadNextMission -= EventManager_LoadNextMission;
        EventManager.OnRestartMission -= EventManager_RestartMission;
        EventManager.OnLoadMenu -= EventManager_LoadMenu;
        EventManager.OnRestartEndless -= EventManager_RestartEndless;
    }

    private void EventManager_SetCampaign(int item)
    {
        // The event index is zero-based while CurrentCampaign is one-based: item 0 selects
        // campaign 1.
        CurrentCampaign = item + 1; 
    }
    void EventManager_SetMission(int item)
    {
        // Stored as given and used directly in the mission scene name, so value 5 loads
        // "Mission5".
        CurrentMission = item;
    }
    private void EventManager_SetDifficulty(SharedInt item)
    {
        Debug.Log("Difficulty is now: " + item.Value);
        // The difficulty is also published to the Behavior Designer global variable
        // DifficultyLevel.
        GlobalVariables.Instance.SetVariable("DifficultyLevel", item);
        Difficulty = item.Value;
    }

    public void StartScenes()
    {
        LoadScenes();
    }

    private void UnloadBaseScenes()
    {
        // Each scene is checked first so only loaded ones are unloaded.
        if (SceneManager.GetSceneByName("Essentials").isLoaded)
        {
            SceneManager.UnloadSceneAsync("Essentials");
        }
        if (SceneManager.GetSceneByName("VictoryAnimation").isLoaded)
        {
            SceneManager.UnloadSceneAsync("VictoryAnimation");
        }
        if (SceneManager.GetSceneByName("DefeatAnimation").isLoaded)
        {
            SceneManager.UnloadSceneAsync("DefeatAnimation");
        }
        if (SceneManager.GetSceneByName("EndlessClearAnimation").isLoaded)
        {
            SceneManager.UnloadSceneAsync("EndlessClearAnimation");
        }
        if (SceneManager.GetSceneByName("EndlessFailAnimation").isLoaded)
        {
            SceneManager.UnloadSceneAsync("EndlessFailAnimation");
        }
    }

    private void UnloadMissionScenes(int mission, int campaign, bool forceUnload = false)
    {
        // The campaign scene follows the same mission ranges as GetCampaign and GetCampaignName:
        // mission 30 gives "Mission30" in "CampaignBulge", mission 12 gives "Level_Scene".
        string missionName = "Mission" + mission;
        string campaignString;
        if (mission <= 28)
        {
            campaignString = "Level_Scene";
        }
        else if (mission <= 35)
        {
            campaignString = "CampaignBulge";
        }
        else
        {
            campaignString = "CampaignBaltics";
        }
        bool unloaded = false;
        bool lastCampaignLevel = LevelManager.IsLastLevelOfCampaign(mission, mission);
        //Unload last started mission
        if (mission >= 0)
        {
            // The assignment sets unloaded to whether the mission scene was loaded, and the unload
            // is requested only in that case.
            if(unloaded = SceneManager.GetSceneByName(missionName).isLoaded)
                SceneManager.UnloadSceneAsync(missionName);
        }
        //Unload our last played campaign, since its over.
        if (forceUnload || (!unloaded && lastCampaignLevel && campaign >= 0 && SceneManager.GetSceneByName(campaignString).isLoaded))
        {
            SceneManager.UnloadSceneAsync(campaignString);
        }
    }

    private void UnloadEndless()
    {
        if (SceneManager.GetSceneByName("CampaignBulge").isLoaded)
        {
            SceneManager.UnloadSceneAsync("CampaignBulge");
        }
        if (SceneManager.GetSceneByName("Endless").isLoaded)
        {
            SceneManager.UnloadSceneAsync("Endless");
        }
    }

    public void LoadEndless()
    {
        // Running tweens are killed first so none keep animating objects from the scenes being
        // replaced.
        DOTween.KillAll();
        asyncOperators.Clear();

        // Loading CampaignBulge in Single mode replaces every loaded scene, so the other four are
        // added on top of it.
        asyncOperators.Add(SceneManager.LoadSceneAsync("CampaignBulge", LoadSceneMode.Single));
        asyncOperators.Add(SceneManager.LoadSceneAsync("Essentials", LoadSceneMode.Additive));
        asyncOperators.Add(SceneManager.LoadSceneAsync("EndlessClearAnimation", LoadSceneMode.Additive));
        asyncOperators.Add(SceneManager.LoadSceneAsync("EndlessFailAnimation", LoadSceneMode.Additive));
        asyncOperators.Add(SceneManager.LoadSceneAsync("Endless", LoadSceneMode.Additive));
        StartCoroutine(ProcessSceneLoading());
    }

    public void ReloadAnimationScenes()
    {
        // Unlike LoadEndless, tweens keep running and only the two endless result scenes are
        // replaced: each is unloaded if present and then loaded again.
        asyncOperators.Clear();

        

        if (SceneManager.GetSceneByName("EndlessClearAnimation").isLoaded)
        {
            SceneManager.UnloadSceneAsync("EndlessClearAnimation");
        }
        if (SceneManager.GetSceneByName("EndlessFailAnimation").isLoaded)
        {
            SceneManager.UnloadSceneAsync("EndlessFailAnimation");
        }
        asyncOperators.Add(SceneManager.LoadSceneAsync("EndlessClearAnimation", LoadSceneMode.Additive));
        asyncOperators.Add(SceneManager.LoadSceneAsync("EndlessFailAnimation", LoadSceneMode.Additive));
        StartCoroutine(ProcessSceneLoading());
    }

    private void LoadScenes()
    {
        DOTween.KillAll();
        asyncOperators.Clear();

        Debug.Log("Current mission is: " + CurrentMission);
        Debug.Log("Current campaign is: " + CurrentCampaign);
        MissionBriefing.SetMissionLevel(CurrentMission);
        // The campaign scene is loaded in Single mode only when absent, which drops every other
        // scene; when it is already loaded it stays, and the remaining scenes are added on top of
        // it.
        if (!SceneManager.GetSceneByName(GetCampaignName(CurrentCampaign)).isLoaded)
        {
            asyncOperators.Add(SceneManager.LoadSceneAsync(GetCampaignName(CurrentCampaign), LoadSceneMode.Single));
        }
        asyncOperators.Add(SceneManager.LoadSceneAsync("Essentials", LoadSceneMode.Additive));
        asyncOperators.Add(SceneManager.LoadSceneAsync("VictoryAnimation", LoadSceneMode.Additive));
        asyncOperators.Add(SceneManager.LoadSceneAsync("DefeatAnimation", LoadSceneMode.Additive));
        asyncOperators.Add(SceneManager.LoadSceneAsync("Mission" + CurrentMission, LoadSceneMode.Additive));
        
        MissionAnalytics(CurrentMission);

        StartCoroutine(ProcessSceneLoading());
    }

    private void MissionAnalytics(int mission)
    {
        // Analytics fire once per distinct mission: the first load of mission 5 in campaign 2
        // sends both events, a restart of mission 5 sends none, and mission 6 in campaign 2 sends
        // only the Mission event.
        if (lastPlayedLevel == -1)
        {
            lastPlayedLevel = mission;
            lastPlayedCampaign = CurrentCampaign;
            AnalyticsManager.CreateEvent("Campaign ", CurrentCampaign.ToString());
            AnalyticsManager.CreateEvent("Mission", "Mission " + mission.ToString());
        }
        else if (lastPlayedLevel != mission)
        {
            lastPlayedLevel = mission;
            if (lastPlayedCampaign != CurrentCampaign)
            {
                lastPlayedCampaign = CurrentCampaign;
                AnalyticsManager.CreateEvent("Campaign ", CurrentCampaign.ToString());
            }
            AnalyticsManager.CreateEvent("Mission", "Mission " + mission.ToString());
        }
    }

    void EventManager_LoadNextMission()
    {
        // Unloads with the old mission and campaign before advancing; mission 28 then becomes 29,
        // which GetCampaign maps to campaign 6.
        UnloadMissionScenes(CurrentMission, CurrentCampaign);
        UnloadBaseScenes();
        UnloadEndless();
        CurrentMission++;
        CurrentCampaign = GetCampaign(CurrentMission);
        LoadScenes();
    }

    private int GetCampaign(int mission)
    {
        // Missions 1 to 3 give campaign 1, 4 to 10 give 2, 11 to 17 give 3, 18 to 24 give 4, 25 to
        // 28 give 5, 29 to 35 give 6, and 36 and above give 7; values below 1 also give 1.
        if (mission < 4) return 1;
        if (mission < 11) return 2;
        if (mission < 18) return 3;
        if (mission < 25) return 4;
        if (mission < 29) return 5;
        if (mission < 36) return 6;
        return 7;
    }
    private string GetCampaignName(int campaign)
    {
        if (campaign == 6) return "CampaignBulge";
        if (campaign == 7) return "CampaignBaltics";
        return "Level_Scene";
    }

    private IEnumerator ProcessSceneLoading()
    {
        // Cleared while this batch loads, so an earlier batch's flag cannot start the game early.
        CanStartGame = false;
        // An account that can show ads gets the fake loading path; otherwise the plain loading
        // screen is shown.
        if(Singleton<Account>.Instance.CanShowAd)
        {
            LoadingScreen.Instance.LoadFake(true);
        }
        else
        {
            LoadingScreen.Instance.ShowLoadingScreen();
        }
        while (asyncOperators.Count > 0)
        {
            // The list is walked backwards so RemoveAt cannot shift an unchecked entry into the
            // index just visited; each pass yields one frame until every operation reports isDone.
            for (int i = asyncOperators.Count - 1; i >= 0; --i)
            {
                if(asyncOperators[i].isDone)
                {
                    asyncOperators.RemoveAt(i);
                }
            }
            yield return null;
        }
        // CanStartGame becomes true only after the whole batch finishes, and the loading screen is
        // then told it is ready.
        CanStartGame = true;
        LoadingScreen.Instance.LoadingReady(true);
    }

    public void StartGame()
    {
        LoadingScreen.Instance.HideLoadingScreen();
        ShowAdvertisement = true;

        // Listeners run before time scale is reset, so they still see the current value.
        if (OnDoneHandler != null)
            OnDoneHandler();
        
        Time.timeScale = 1;
        // Time scale is set again after half a second of unscaled time; SetUpdate(true) lets this
        // timer run even if timeScale is 0 in the meantime.
        DOVirtual.DelayedCall(0.5f, () => 
        {
            Time.timeScale = 1;
        }).SetUpdate(true);

    }

    /// <summary>
    /// Static, so subscribers need no reference to the instance; it is raised only from StartGame.
    /// </summary>
    public static event System.Action OnDoneHandler;

    void EventManager_RestartMission()
    {
        // Reloads the same mission: base, endless and mission scenes are unloaded, then LoadScenes
        // queues them again with CurrentMission and CurrentCampaign unchanged.
        UnloadBaseScenes();
        UnloadEndless();
        UnloadMissionScenes(CurrentMission, CurrentCampaign);
        LoadScenes();
        Time.timeScale = 1;
    }

    void EventManager_RestartEndless()
    {
        UnloadBaseScenes();
        UnloadEndless();
        LoadEndless();
    }

    void EventManager_LoadMenu()
    {
        UnloadBaseScenes();
        // The menu path force-unloads the campaign scene, then loads GUI in Single mode, which
        // replaces any scene still loaded.
        LoadingScreen.Instance.LoadingMenu = true;
        UnloadMissionScenes(CurrentMission, CurrentCampaign, true);
        UnloadEndless();
        Time.timeScale = 1;
        asyncOperators.Clear();
        asyncOperators.Add(SceneManager.LoadSceneAsync("GUI", LoadSceneMode.Single));
        StartCoroutine(ProcessSceneLoading());
    }
}
