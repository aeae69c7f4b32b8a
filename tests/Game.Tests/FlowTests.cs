/*
 * Drives the scene flow through the loading screen and checks which scenes load, in what order,
 * and that the game stays paused until StartBattle. It also covers ads on loading, the scene
 * loader components, and saved mission progress across a simulated restart. Each test instance
 * hooks SceneManager.sceneLoaded to record scene names in load order and
 * LoadInScenes.OnDoneHandler to count starts, and Dispose unhooks both so one test's handlers
 * never count in another. Tests clear the list just before the step they check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using WelbeVel.LoadingScreen;
using WelbeVel.UI;
using Xunit;

public class FlowTests : GameTest, IDisposable
{
    /// <summary>
    /// Scene names in the order Unity reports them loaded, including repeats when a scene reloads.
    /// </summary>
    readonly List<string> loads = new List<string>();
    /// <summary>
    /// Counts how many times loading reports it is done.
    /// </summary>
    int started;

    public FlowTests()
    {
        SceneManager.sceneLoaded += OnSceneLoaded;
        LoadInScenes.OnDoneHandler += OnStarted;
    }

    /// <summary>
    /// Unhooks both handlers first, then runs GameTest's own cleanup.
    /// </summary>
    public new void Dispose()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
        LoadInScenes.OnDoneHandler -= OnStarted;
        base.Dispose();
    }

    void OnSceneLoaded(Scene scene, LoadSceneMode mode) { loads.Add(scene.name); }

    void OnStarted() { started++; }

    /// <summary>
    /// True only if every named scene is loaded; with no names it returns true.
    /// </summary>
    static bool Loaded(params string[] scenes)
    {
        return scenes.All(s => SceneManager.GetSceneByName(s).isLoaded);
    }

    static void Click(UIButton button)
    {
        // Clicks by sending a pointer event without an event system, as a tap would.
        button.OnPointerClick(new PointerEventData(null));
    }

    /// <summary>
    /// Picks the campaign and mission, loads, waits 100 frames and clicks StartBattle, so the
    /// mission is left running at time scale 1.
    /// </summary>
    static void LoadMission(int campaignIndex, int mission)
    {
        EventManager.SetCampain(campaignIndex);
        EventManager.SetMission(mission);
        LoadInScenes.Instance.StartScenes();
        EngineLoop.Frames(100);
        Click(LoadingScreen.Instance.StartBattle);
    }

    [Fact]
    public void StartScenesLoadsTheMissionBehindTheLoadingScreenAndStartBattleStartsIt()
    {
        Boot();
        EventManager.SetCampain(1);
        EventManager.SetMission(5);
        LoadInScenes.Instance.StartScenes();
        // One frame in, the overlay covers the load and StartBattle is still hidden.
        EngineLoop.Frame();
        Assert.True(LoadingScreen.Instance.OverLay.activeSelf);
        Assert.False(LoadingScreen.Instance.StartBattle.gameObject.activeSelf);

        EngineLoop.Frames(100);
        // Campaign 1 mission 5 loads the level, essentials, both animation scenes and Mission5.
        // Time then stays paused at READY, and no start is reported until the click.
        Assert.True(Loaded("Level_Scene", "Essentials", "VictoryAnimation", "DefeatAnimation", "Mission5"));
        Assert.True(LoadInScenes.Instance.CanStartGame);
        Assert.Equal("READY", LoadingScreen.Instance.loadingText.text);
        Assert.True(LoadingScreen.Instance.StartBattle.gameObject.activeSelf);
        Assert.Equal(0, Time.timeScale);
        Assert.Equal(5, MissionBriefing.staticCurrentMission);
        Assert.Equal(0, started);

        Click(LoadingScreen.Instance.StartBattle);
        Assert.False(LoadingScreen.Instance.OverLay.activeSelf);
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(1, started);
    }

    [Fact]
    public void RestartKeepsTheCampaignSceneAndNextMissionMovesIntoTheNextCampaign()
    {
        Boot();
        LoadMission(4, 28);

        loads.Clear();
        // A restart clears CanStartGame and reloads every scene except Level_Scene, which stays
        // loaded.
        EventManager.RestartMission();
        Assert.False(LoadInScenes.Instance.CanStartGame);
        EngineLoop.Frames(100);
        Assert.Equal(new[] { "Essentials", "VictoryAnimation", "DefeatAnimation", "Mission28" }, loads);
        Assert.True(Loaded("Level_Scene", "Mission28"));

        loads.Clear();
        // Mission 29 moves into campaign 6. CampaignBulge loads first, while Level_Scene and
        // Mission28 are unloaded.
        EventManager.LoadNextMission();
        EngineLoop.Frames(100);
        Assert.Equal(new[] { "CampaignBulge", "Essentials", "VictoryAnimation", "DefeatAnimation", "Mission29" }, loads);
        Assert.False(Loaded("Level_Scene") || Loaded("Mission28"));
        Assert.Equal(29, LoadInScenes.Instance.CurrentMission);
        Assert.Equal(6, LoadInScenes.Instance.CurrentCampaign);
        Assert.True(LoadingScreen.Instance.StartBattle.gameObject.activeSelf);
    }

    [Fact]
    public void PlayEndlessLoadsTheEndlessScenesAndRestartOrReloadLoadsThemAgain()
    {
        Boot();
        GameObject button = new GameObject("PlayEndless");
        button.AddComponent<UIButton>();
        // PlayEndless sits beside a UIButton, and clicking that button starts the endless load.
        button.AddComponent<PlayEndless>();

        Click(button.GetComponent<UIButton>());
        EngineLoop.Frames(100);
        string[] endless = { "CampaignBulge", "Essentials", "EndlessClearAnimation", "EndlessFailAnimation", "Endless" };
        Assert.Equal(endless, loads);
        Assert.True(Loaded(endless));
        Click(LoadingScreen.Instance.StartBattle);

        loads.Clear();
        // Restarting endless reloads all five scenes in the same order.
        EventManager.RestartEndless();
        EngineLoop.Frames(100);
        Assert.Equal(endless, loads);
        Assert.True(Loaded(endless));

        loads.Clear();
        // Only the clear and fail animation scenes reload; the other endless scenes stay loaded.
        LoadInScenes.Instance.ReloadAnimationScenes();
        EngineLoop.Frames(100);
        Assert.Equal(new[] { "EndlessClearAnimation", "EndlessFailAnimation" }, loads);
        Assert.True(Loaded(endless));
    }

    [Fact]
    public void LoadMenuReplacesTheMissionWithTheMenuAndHidesTheLoadingScreenWithoutStartBattle()
    {
        Boot();
        LoadMission(0, 2);

        loads.Clear();
        // Time is paused here so the test can see the menu load set it back to 1.
        Time.timeScale = 0;
        // LoadMenu shows the overlay, loads only GUI and unloads the mission scenes. It then hides
        // the overlay without offering StartBattle, and started reaches 2: one from LoadMission
        // and one from the menu load.
        EventManager.LoadMenu();
        Assert.True(LoadingScreen.Instance.OverLay.activeSelf);
        EngineLoop.Frames(100);
        Assert.Equal(new[] { "GUI" }, loads);
        Assert.False(Loaded("Level_Scene") || Loaded("Essentials") || Loaded("Mission2"));
        Assert.False(LoadingScreen.Instance.OverLay.activeSelf);
        Assert.False(LoadingScreen.Instance.StartBattle.gameObject.activeSelf);
        Assert.False(LoadingScreen.Instance.LoadingMenu);
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(2, started);
    }

    [Fact]
    public void LoadingShowsAnAdOnlyWithAdsOnAndOnceTheCooldownHasPassed()
    {
        Boot();
        // 2001 frames first, so the ad cooldown has already passed before the first load.
        EngineLoop.Frames(2001);
        Account.Instance.CanShowAd = false;
        LoadInScenes.Instance.StartScenes();
        // With ads off, no black overlay is shown for an ad.
        Assert.False(LoadingScreen.Instance.BlackOverLay.activeSelf);
        EngineLoop.Frames(100);

        Account.Instance.CanShowAd = true;
        EventManager.RestartMission();
        Assert.True(LoadingScreen.Instance.BlackOverLay.activeSelf);
        EngineLoop.Frames(100);
        Assert.False(LoadingScreen.Instance.BlackOverLay.activeSelf);
        Assert.True(LoadingScreen.Instance.StartBattle.gameObject.activeSelf);

        // An immediate second restart shows no ad, because the cooldown began again with the last
        // one.
        EventManager.RestartMission();
        Assert.False(LoadingScreen.Instance.BlackOverLay.activeSelf);
    }

    [Fact]
    public void LoadingAdsReportTheirEndOnceAfterATimeoutOrAFailure()
    {
        Boot();
        ShowMediatedAdOnLoad mediated = LoadingScreen.Instance.GetComponent<ShowMediatedAdOnLoad>();
        int closed = 0, failed = 0;
        mediated.OnCloseCallBack += () => closed++;
        mediated.OnFailCallBack += () => failed++;
        // The video is still playing when the timeout closes the ad, and ends later.
        HeyzapHandler.Instance.gameObject.SetActive(false);
        mediated.Show();
        // After 300 frames the timeout reports one close. When the handler returns later, that
        // close is not reported a second time.
        EngineLoop.Frames(300);
        Assert.Equal(1, closed);
        HeyzapHandler.Instance.gameObject.SetActive(true);
        EngineLoop.Frames(2);
        Assert.Equal(1, closed);
        Assert.Equal(0, failed);

        // With no ad network the ad fails; the next one, with ads off, still closes.
        ShowAdWhenLoaded ad = new GameObject("Ad").AddComponent<ShowAdWhenLoaded>();
        ad.OnFailCallBack += () => failed++;
        ad.OnCloseCallBack += () => closed++;
        UnityEngine.Object.Destroy(HeyzapHandler.Instance.gameObject);
        EngineLoop.Frame();
        ad.Show();
        Assert.Equal(1, failed);
        // With ads off, Show reports a close at once instead of a failure.
        Account.Instance.CanShowAd = false;
        ad.Show();
        Assert.Equal(2, closed);
    }

    [Fact]
    public void SceneLoaderAndLoadSceneAdditiveLoadTheirScenes()
    {
        SceneManager.LoadScene("Menu");
        EngineLoop.Frame();
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        GameObject holder = new GameObject("Scenes");
        holder.SetActive(false);
        // Scenes are set while the holder is inactive, so LoadSceneAdditive reads them when the
        // holder is activated. Level_Scene then becomes the active scene.
        holder.AddComponent<LoadSceneAdditive>().Scenes = new[] { "Level_Scene", "Essentials" };
        holder.SetActive(true);
        EngineLoop.Frame();
        Assert.True(Loaded("Level_Scene", "Essentials"));
        Assert.Equal("Level_Scene", SceneManager.GetActiveScene().name);

        SceneLoader loader = new GameObject("SceneLoader").AddComponent<SceneLoader>();
        // A second SceneLoader destroys itself within a frame, and Instance stays the first one.
        GameObject copy = new GameObject("SceneLoader");
        copy.AddComponent<SceneLoader>();
        EngineLoop.Frame();
        Assert.True(copy == null);
        Assert.Same(loader, SceneLoader.Instance);

        // Passing true keeps the loaded scenes, so Level_Scene stays beside Mission1.
        loader.LoadScenes(new[] { "Mission1" }, true);
        EngineLoop.Frames(10);
        Assert.True(Loaded("Level_Scene", "Mission1"));

        // Without the flag, GUI and Shop replace the open scenes. The loader survives, but the
        // holder, left in a replaced scene, does not.
        loader.LoadScenes(new[] { "GUI", "Shop" });
        EngineLoop.Frames(10);
        Assert.True(Loaded("GUI", "Shop"));
        Assert.False(Loaded("Level_Scene") || Loaded("Mission1"));
        Assert.True(loader != null && holder == null);
    }

    /// <summary>
    /// Simulates a restart by quitting, resetting the engine loop and booting again, so only saved
    /// progress carries over.
    /// </summary>
    static void Restart()
    {
        Application.Quit();
        EngineLoop.Reset();
        Boot();
    }

    static void Complete(int campaignIndex, int mission, int difficulty)
    {
        EventManager.SetCampain(campaignIndex);
        EventManager.SetMission(mission);
        EventManager.SetDifficulty(difficulty);
        EventManager.MissionComplete();
    }

    [Fact]
    public void MissionCompleteUnlocksTheNextMissionAndTheProgressOutlivesARestart()
    {
        // Completing mission 1 on difficulty 0 unlocks level 2 and marks only that difficulty
        // completed. It also flags a fresh completion and sets AskToRate to 1, and the unlock is
        // still there after a restart.
        Boot();
        Assert.Equal(1, LevelManager.Instance.UnlockedLevels);
        Complete(0, 1, 0);
        Assert.Equal(2, LevelManager.Instance.UnlockedLevels);
        Assert.True(LevelManager.IsLevelCompleted(1, 0));
        Assert.False(LevelManager.IsLevelCompleted(1, 1));
        Assert.True(LevelManager.Instance.DidJustComplete());
        Assert.Equal(1, PlayerPrefs.GetInt("AskToRate"));

        Restart();
        Assert.Equal(2, LevelManager.Instance.UnlockedLevels);
        Assert.True(LevelManager.IsLevelCompleted());
    }

    [Fact]
    public void OnlyTheHighestMissionUnlocksAndACampaignsLastMissionUnlocksTheNextDifficultyForAllItsMissions()
    {
        // Saved before Boot so the player starts with 3 levels open. Completing mission 2 then
        // unlocks nothing new and leaves its difficulty at 0.
        SecurePlayerPrefs.SetInt("completedLevel", 3);
        Boot();

        Complete(0, 2, 0);
        Assert.Equal(3, LevelManager.Instance.UnlockedLevels);
        Assert.Equal(0, LevelManager.Instance.GetDifficultyUnlocked(2));

        // Mission 3 ends campaign 0, so it opens level 4 and difficulty 1 for missions 1 to 3.
        Complete(0, 3, 0);
        Assert.Equal(4, LevelManager.Instance.UnlockedLevels);
        Assert.Equal(new[] { 1, 1, 1, 0 }, new[] { 1, 2, 3, 4 }.Select(LevelManager.Instance.GetDifficultyUnlocked));

        // Replaying on a done difficulty is not a fresh completion. Finishing difficulty 1 is, and
        // it opens difficulty 2 and sets AskToRate to 4.
        Complete(0, 3, 0);
        Assert.False(LevelManager.Instance.DidJustComplete());
        Complete(0, 3, 1);
        Assert.True(LevelManager.Instance.DidJustComplete());
        Assert.Equal(2, LevelManager.Instance.GetDifficultyUnlocked(1));
        Assert.Equal(4, PlayerPrefs.GetInt("AskToRate"));
        // Finishing it again on easy keeps hard open.
        Complete(0, 3, 0);

        Restart();
        Assert.Equal(2, LevelManager.Instance.GetDifficultyUnlocked(3));
    }

    [Fact]
    public void TheLastMissionUnlocksNoFurtherMissionButTheDifficultyOfTheWholeLastCampaign()
    {
        SecurePlayerPrefs.SetInt("completedLevel", LevelManager.LastLevelIndex);
        Boot();

        // Completing mission 39 leaves the unlocked count at 39 and opens difficulty 1 for the
        // seven missions from 36 to 42.
        Complete(6, 39, 0);
        Assert.Equal(39, LevelManager.Instance.UnlockedLevels);
        Assert.Equal(Enumerable.Repeat(1, 7), Enumerable.Range(36, 7).Select(LevelManager.Instance.GetDifficultyUnlocked));
    }
}
