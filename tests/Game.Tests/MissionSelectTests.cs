/*
 * Tests for the mission-select screen and the loading screen, built out of bare game objects
 * rather than a scene asset. OpenScreen first loads the menu and fills the database with 42
 * missions whose rewards scale with the mission number. It then builds a switch menu of seven
 * episodes, a three-button difficulty group and the description panel, and hands them to the
 * screen before activating it. Each test first calls SecurePlayerPrefs and Boot to set saved
 * progress, then opens the screen or uses LoadingScreen.Instance directly. Assertions then read
 * button states, texts, the LoadInScenes selection and which scenes were loaded.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using WelbeVel.LoadingScreen;
using WelbeVel.UI;
using Xunit;

public class MissionSelectTests : GameTest
{
    /// <summary>
    /// These fields are set by OpenScreen, so a test must call it before reading any of them.
    /// </summary>
    CanPlayMission screen;
    UISwitchMenu episodes;
    UIToggleGroup difficulty;
    MissionDescriptions descriptions;
    /// <summary>
    /// Holds one state group per mission, in mission order: index 0 is mission 1, up to index 41
    /// for mission 42.
    /// </summary>
    readonly List<ButtonStateGroup> missions = new List<ButtonStateGroup>();

    /// <summary>
    /// Creates a new named GameObject under the parent and adds the requested component. Passing
    /// false to SetParent keeps local coordinates instead of world ones.
    /// </summary>
    static T Child<T>(Component parent, string name) where T : Component
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go.AddComponent<T>();
    }

    /// <summary>
    /// Gives the button its own Text component, so tests can read the label the screen writes, for
    /// example a mission number.
    /// </summary>
    static UIButton Button(Component parent, string name)
    {
        UIButton button = Child<UIButton>(parent, name);
        button.Text = button.gameObject.AddComponent<Text>();
        return button;
    }

    /// <summary>
    /// Calls the click handler directly with an event that has no EventSystem, so no input module
    /// or raycast is involved.
    /// </summary>
    static void Click(UIButton button)
    {
        button.OnPointerClick(new PointerEventData(null));
    }

    /// <summary>
    /// GetSceneByName returns an invalid scene for a name SceneManager does not know. So true means
    /// the scene has at least been queued or loaded, not that it has finished loading.
    /// </summary>
    static bool Loading(string scene)
    {
        return SceneManager.GetSceneByName(scene).IsValid();
    }

    /// <summary>
    /// Loads the menu scene, then builds the database's missions (rewards a step per mission number)
    /// and the menu scene's mission-select screen with its description panel, as the scene holds them.
    /// </summary>
    void OpenScreen()
    {
        EventManager.LoadMenu();
        // Runs 100 frames so the menu load has progressed before the screen is built on top of it.
        EngineLoop.Frames(100);
        for (int i = 1; i <= 42; i++)
        {
            MissionDataObject data = ScriptableObject.CreateInstance<MissionDataObject>();
            data.SubTitle = "Title " + i;
            data.Description = "About " + i;
            // Rewards grow with i, so each expected text can be traced back. Mission 4 gives easy
            // 400 money and 4 gold, and mission 3 gives hard 900 money and 9 gold.
            data.EasyMoneyReward = 100 * i;
            data.EasyGoldReward = i;
            data.MediumMoneyReward = 201 * i;
            data.MediumGoldReward = 2 * i;
            data.HardMoneyReward = 300 * i;
            data.HardGoldReward = 3 * i;
            Database.Instance.Missions.Add(data);
        }

        GameObject root = new GameObject("MissionSelect");
        // The root stays inactive while it is being wired. Components added to an inactive
        // GameObject get Awake and OnEnable only at SetActive(true), so they see every field
        // already set.
        root.SetActive(false);
        episodes = root.AddComponent<UISwitchMenu>();
        episodes.CanLoop = false;
        // Seven episode pages named Episode1 to Episode7. Index 1 is the page the first test
        // expects for episode 2.
        episodes.Menus = Enumerable.Range(1, 7).Select(i => Child<RectTransform>(episodes, "Episode" + i)).ToArray();
        episodes.NextButton = Button(episodes, "Next");
        episodes.PreviousButton = Button(episodes, "Previous");
        difficulty = Child<UIToggleGroup>(episodes, "Difficulty");
        // Button order sets the index: 0 Normal, 1 Hard, 2 Veteran. This matches the Difficulty
        // values 0 to 2 asserted below.
        difficulty.UIButtons = new[] { Button(difficulty, "Normal"), Button(difficulty, "Hard"), Button(difficulty, "Veteran") };

        screen = root.AddComponent<CanPlayMission>();
        screen.DifficultyToggleGroup = difficulty;
        screen.EpisodeNumber = Child<Text>(screen, "EpisodeNumber");
        screen.NormalCompleted = new GameObject("NormalCompleted");
        screen.HardCompleted = new GameObject("HardCompleted");
        screen.VeteranCompleted = new GameObject("VeteranCompleted");
        screen.HardLocked = new GameObject("HardLocked");
        screen.VeteranLocked = new GameObject("VeteranLocked");
        screen.HardButton = difficulty.UIButtons[1];
        screen.VeteranButton = difficulty.UIButtons[2];
        screen.UnlockMissionVideoAd = Button(screen, "UnlockVideo");
        for (int i = 0; i < 42; i++)
        {
            // Every mission group is parented under the first episode page, whatever episode the
            // mission belongs to.
            ButtonStateGroup group = Child<ButtonStateGroup>(episodes.Menus[0], "Mission" + (i + 1));
            group.ActiveButton = Button(group, "Active");
            group.InActiveButton = Button(group, "InActive");
            group.SelectedButton = Button(group, "Selected");
            missions.Add(group);
        }
        screen.buttons = missions;

        descriptions = Child<MissionDescriptions>(screen, "Description");
        descriptions.episodeTitlesData = Enumerable.Range(1, 7).Select(i => "Episode title " + i).ToList();
        descriptions.DescriptionComponents = new MissionDescriptions.Components
        {
            episodeTitle = Child<Text>(descriptions, "EpisodeTitle"),
            missionNumber = Child<Text>(descriptions, "Number"),
            missionTitle = Child<Text>(descriptions, "Title"),
            missionDescription = Child<Text>(descriptions, "About"),
            missionOverview = Child<Text>(descriptions, "Overview"),
            gold = Child<Text>(descriptions, "Gold"),
            money = Child<Text>(descriptions, "Money"),
        };
        root.SetActive(true);
        // Activates the root so its startup code runs, then runs one frame before the tests begin
        // asserting.
        EngineLoop.Frame();
    }

    /// <summary>
    /// Takes a 1-based mission number, so StateOf(4) reads missions[3].
    /// </summary>
    State StateOf(int mission)
    {
        return missions[mission - 1].ButtonState;
    }

    [Fact]
    public void TheScreenOpensOnTheEpisodeOfTheHighestUnlockedMissionAndStartsIt()
    {
        // With four missions completed, the screen is expected to open on episode 2 with mission 4
        // selected.
        SecurePlayerPrefs.SetInt("completedLevel", 4);
        Boot();
        OpenScreen();

        Assert.Equal("Episode 2", screen.EpisodeNumber.text);
        Assert.True(episodes.Menus[1].gameObject.activeSelf && !episodes.Menus[0].gameObject.activeSelf);
        Assert.Equal(State.Selected, StateOf(4));
        Assert.Equal(State.Active, StateOf(3));
        Assert.Equal(State.InActive, StateOf(5));
        // A locked mission still shows its number on the InActive button: missions[4] is mission
        // 5, so it shows "5".
        Assert.Equal("5", missions[4].InActiveButton.Text.text);
        Assert.Equal(2, LoadInScenes.Instance.CurrentCampaign);
        Assert.Equal(4, LoadInScenes.Instance.CurrentMission);
        Assert.Equal("Episode title 2", descriptions.DescriptionComponents.episodeTitle.text);
        Assert.Equal("Mission 4", descriptions.DescriptionComponents.missionNumber.text);
        Assert.Equal("Title 4", descriptions.DescriptionComponents.missionTitle.text);
        Assert.Equal("About 4", descriptions.DescriptionComponents.missionDescription.text);
        // Mission 4 at difficulty 0 shows the easy rewards, 100 × 4 = 400 money and 4 gold.
        Assert.Equal("400", descriptions.DescriptionComponents.money.text);
        Assert.Equal("4", descriptions.DescriptionComponents.gold.text);

        screen.StartMission();
        EngineLoop.Frames(100);
        // Starting the mission is expected to load both the shared level scene and the scene for
        // that mission.
        Assert.True(SceneManager.GetSceneByName("Level_Scene").isLoaded && SceneManager.GetSceneByName("Mission4").isLoaded);
        Assert.True(WelbeVel.LoadingScreen.LoadingScreen.Instance.StartBattle.gameObject.activeSelf);
    }

    [Fact]
    public void StartRefusesTheWrongVehicleAndMissionsNotYetUnlockedAndLockedButtonsDoNotSelect()
    {
        SecurePlayerPrefs.SetInt("completedLevel", 29);
        Boot();
        OpenScreen();
        // The message is registered under the name the screen shows when the current vehicle
        // cannot fly the mission. It starts hidden, so activeSelf proves the screen showed it.
        RectTransform wrongMech = new GameObject("WrongMech").AddComponent<RectTransform>();
        wrongMech.gameObject.SetActive(false);
        MenuManager.Instance.RegisterMenu("WrongMechMessage", wrongMech);
        Assert.Equal("Episode 6", screen.EpisodeNumber.text);
        Assert.Equal(State.Selected, StateOf(29));

        screen.StartMission();
        Assert.True(wrongMech.gameObject.activeSelf);
        // Only the message appears; Mission29 is never queued.
        Assert.False(Loading("Mission29"));

        // Changing the ship still does not allow mission 36. It sits beyond the highest unlocked
        // mission, 29.
        Account.Instance.CurrentShipIndex = 7;
        Click(episodes.NextButton);
        Assert.Equal("Episode 7", screen.EpisodeNumber.text);
        Assert.Equal(36, LoadInScenes.Instance.CurrentMission);
        screen.StartMission();
        Assert.False(Loading("Mission36"));

        Click(episodes.PreviousButton);
        // missions[29] is mission 30, which is locked. Clicking its InActive button must leave
        // mission 29 selected.
        Click(missions[29].InActiveButton);
        Assert.Equal(State.Selected, StateOf(29));
        screen.StartMission();
        EngineLoop.Frames(100);
        Assert.True(SceneManager.GetSceneByName("CampaignBulge").isLoaded && SceneManager.GetSceneByName("Mission29").isLoaded);
        // A successful start is expected to save the chosen ship index to SecurePlayerPrefs.
        Assert.Equal(7, SecurePlayerPrefs.GetInt("CurrentShipIndex", 0));
    }

    [Fact]
    public void DifficultyShowsCompletionAndLocksPerMissionAndAChosenDifficultyStepsDownWhereLocked()
    {
        SecurePlayerPrefs.SetInt("completedLevel", 3);
        Boot();
        // Completes mission 3 at difficulty 0 and then at difficulty 1. This makes its normal and
        // hard completion marks and its veteran option expected to show.
        foreach (int level in new[] { 0, 1 })
        {
            EventManager.SetCampain(0);
            EventManager.SetMission(3);
            EventManager.SetDifficulty(level);
            EventManager.MissionComplete();
        }
        OpenScreen();
        Database.Instance.Missions[1].HardMoneyReward = -1;

        Assert.Equal(State.Selected, StateOf(4));
        Assert.Equal(0, LoadInScenes.Instance.Difficulty);
        Assert.Equal(0, difficulty.SelectedIndex);
        // Mission 4 has no completions, so Hard cannot be chosen and no completion mark shows.
        Assert.False(screen.HardButton.Interactable || screen.NormalCompleted.activeSelf);
        Assert.True(screen.HardLocked.activeSelf && screen.VeteranLocked.activeSelf);

        Click(episodes.PreviousButton);
        Assert.Equal(State.Selected, StateOf(3));
        Assert.True(screen.NormalCompleted.activeSelf && screen.HardCompleted.activeSelf);
        Assert.False(screen.VeteranCompleted.activeSelf || screen.HardLocked.activeSelf || screen.VeteranLocked.activeSelf);
        Assert.True(screen.HardButton.Interactable && screen.VeteranButton.Interactable);

        // Choosing Veteran sets Difficulty to 2 and also copies it into the behaviour-tree global
        // variable DifficultyLevel. Mission 3 then shows the hard rewards, 300 × 3 = 900 money and
        // 3 × 3 = 9 gold.
        Click(screen.VeteranButton);
        Assert.Equal(2, LoadInScenes.Instance.Difficulty);
        Assert.Equal(2, BehaviorDesigner.Runtime.GlobalVariables.Instance.GetVariable("DifficultyLevel").GetValue());
        Assert.Equal("900", descriptions.DescriptionComponents.money.text);
        Assert.Equal("9", descriptions.DescriptionComponents.gold.text);

        // Switching to mission 2, where Veteran is locked, moves the chosen difficulty down from 2
        // to 1 instead of keeping a locked one.
        Click(missions[1].ActiveButton);
        Assert.True(screen.HardButton.Interactable && screen.VeteranLocked.activeSelf);
        Assert.False(screen.VeteranButton.Interactable);
        Assert.Equal(1, LoadInScenes.Instance.Difficulty);
        Assert.Equal(1, difficulty.SelectedIndex);

        Click(missions[2].ActiveButton);
        Assert.Equal("301", descriptions.DescriptionComponents.money.text);
        Assert.Equal("0", descriptions.DescriptionComponents.gold.text);
    }

    [Fact]
    public void ARewardedVideoUnlocksOneMoreDifficultyOfTheSelectedMissionUpToVeteran()
    {
        // With the last level completed, the screen is expected to open on episode 7 with mission
        // 39 selected and only Normal available.
        SecurePlayerPrefs.SetInt("completedLevel", LevelManager.LastLevelIndex);
        Boot();
        OpenScreen();
        Assert.Equal("Episode 7", screen.EpisodeNumber.text);
        Assert.Equal(State.Selected, StateOf(39));
        Assert.False(screen.HardButton.Interactable);

        // Each click of the video button is expected to open one more difficulty for the selected
        // mission. Two frames are run after each click before the buttons are checked.
        Click(screen.UnlockMissionVideoAd);
        EngineLoop.Frames(2);
        Assert.True(screen.HardButton.Interactable);
        Assert.False(screen.VeteranButton.Interactable);

        Click(screen.UnlockMissionVideoAd);
        EngineLoop.Frames(2);
        Assert.True(screen.VeteranButton.Interactable && screen.UnlockMissionVideoAd.Interactable);

        // After Veteran is open, one more click leaves the video button non-interactable.
        Click(screen.UnlockMissionVideoAd);
        EngineLoop.Frames(2);
        Assert.False(screen.UnlockMissionVideoAd.Interactable);
        Assert.Equal(0, LevelManager.Instance.GetDifficultyUnlocked(38));
    }

    /// <summary>
    /// Writes a private instance field by reflection. If no field of that name exists, GetField
    /// returns null and the call throws.
    /// </summary>
    static void SetField(object target, string name, object value)
    {
        target.GetType().GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(target, value);
    }

    /// <summary>
    /// Builds a dialogue asset whose only line holds the given text.
    /// </summary>
    static DialogueData Briefing(string text)
    {
        DialogueData data = ScriptableObject.CreateInstance<DialogueData>();
        data.Dialogue.Dialogues = new[] { new DialogueData.DialogueInfo { Text = text } };
        return data;
    }

    [Fact]
    public void EachLoadShowsTheMissionsBriefingATipAndTheNextImage()
    {
        Boot();
        GameObject overlay = LoadingScreen.Instance.OverLay;
        MissionBriefing briefing = Child<MissionBriefing>(overlay.transform, "Briefing");
        briefing.briefingText = Child<Text>(briefing, "Text");
        briefing.missionName = Child<Text>(briefing, "Name");
        briefing.missionObjectives = Child<Text>(briefing, "Objectives");
        briefing.hint = Child<Transform>(briefing, "Hint").gameObject;
        // Three briefings and three objective sets are injected. The test expects mission 2 to
        // show "Briefing 2" and "Op 2".
        SetField(briefing, "briefing", Enumerable.Range(1, 3).Select(i => Briefing("Briefing " + i)).ToList());
        SetField(briefing, "missionData", Enumerable.Range(1, 3).Select(i => new MissionDataObjective { MissionName = "Op " + i, Objectives = new[] { "Sink " + i, "Return" } }).ToList());
        LoadingScreenTips tips = Child<LoadingScreenTips>(overlay.transform, "Tip");
        tips.text = tips.gameObject.AddComponent<Text>();
        RawImage image = Child<RawImage>(overlay.transform, "Image");
        Texture[] screens = { new Texture2D(), new Texture2D() };
        // Two images are given so the test can check that they alternate between loads.
        image.gameObject.AddComponent<LoadingScreenImage>().Screens = screens;

        EventManager.SetMission(2);
        LoadInScenes.Instance.StartScenes();
        Assert.Equal("Briefing 2", briefing.briefingText.text);
        Assert.Equal("Op 2", briefing.missionName.text);
        // Each objective is expected with a "- " prefix and its own trailing newline, the last one
        // included.
        Assert.Equal("- Sink 2" + System.Environment.NewLine + "- Return" + System.Environment.NewLine, briefing.missionObjectives.text);
        Assert.False(briefing.hint.activeSelf);
        // The first load shows screens[0], the next mission screens[1], and a restart goes back to
        // screens[0].
        Assert.Same(screens[0], image.texture);
        Assert.NotEmpty(tips.text.text);
        EngineLoop.Frames(100);
        // Clicking StartBattle after the load lets the next EventManager call start a fresh
        // loading screen.
        Click(LoadingScreen.Instance.StartBattle);

        EventManager.LoadNextMission();
        Assert.Equal("Briefing 3", briefing.briefingText.text);
        Assert.Same(screens[1], image.texture);
        EngineLoop.Frames(100);
        Click(LoadingScreen.Instance.StartBattle);
        EventManager.RestartMission();
        Assert.Same(screens[0], image.texture);
    }

    [Fact]
    public void TheLoadingTextCountsDotsAndTipsTurnToTheAdTipWithinFourShowsUnlessAdsAreOff()
    {
        Boot();
        LoadingScreen screen = LoadingScreen.Instance;
        LoadingScreenTips tips = Child<LoadingScreenTips>(screen.OverLay.transform, "Tip");
        tips.text = tips.gameObject.AddComponent<Text>();
        const string adTip = "Any purchase in the shop removes the ads!";

        screen.ShowLoadingScreen();
        List<string> dots = new List<string> { screen.loadingText.text };
        // Samples the loading text every 110 frames. The dots are expected to grow from one to
        // three and then wrap back to one.
        for (int i = 0; i < 3; i++)
        {
            EngineLoop.Frames(110);
            dots.Add(screen.loadingText.text);
        }
        Assert.Equal(new[] { "LOADING.", "LOADING..", "LOADING...", "LOADING." }, dots);

        // Four shows, the first plus three more, must include the ad tip at least once, and no tip
        // may be blank.
        List<string> shown = new List<string> { tips.text.text };
        for (int i = 0; i < 3; i++)
        {
            screen.HideLoadingScreen();
            screen.ShowLoadingScreen();
            shown.Add(tips.text.text);
        }
        Assert.Contains(adTip, shown);
        Assert.All(shown, Assert.NotEmpty);

        // With ads turned off, the ad tip must never appear in eight further shows.
        Account.Instance.CanShowAd = false;
        for (int i = 0; i < 8; i++)
        {
            screen.HideLoadingScreen();
            screen.ShowLoadingScreen();
            Assert.NotEqual(adTip, tips.text.text);
        }
    }

    [Fact]
    public void TheProgressBarFollowsTheLoadingScreensLoadWhichWaitsForTheAdToClose()
    {
        Boot();
        LoadingScreen screen = LoadingScreen.Instance;
        ProgressBar bar = screen.gameObject.AddComponent<ProgressBar>();
        bar.Bar = Child<Image>(screen.OverLay.transform, "Bar");
        bar.Text = Child<Text>(screen.OverLay.transform, "Percent");
        // Runs many frames before any load so the bar is seen idle at "0%".
        EngineLoop.Frames(2001);
        Assert.Equal("0%", bar.Text.text);

        screen.Load("GUI");
        EngineLoop.Frames(10);
        Assert.True(screen.OverLay.activeSelf);
        // Load is expected to stop at 90% and not finish the GUI scene until LoadFake(true) allows
        // it to continue.
        Assert.Equal("90%", bar.Text.text);
        Assert.Equal(0.9f, bar.Bar.fillAmount, 3);
        Assert.False(SceneManager.GetSceneByName("GUI").isLoaded);

        screen.LoadFake(true);
        EngineLoop.Frames(10);
        Assert.True(SceneManager.GetSceneByName("GUI").isLoaded);
        Assert.Equal("100%", bar.Text.text);
    }

    [Fact]
    public void WithoutAnAdTheLoadShowsTheSceneAndSafetyCloseStillClosesTheScreen()
    {
        Boot();
        LoadingScreen screen = LoadingScreen.Instance;
        // Clears the private ad field, so the load has nothing to wait for and completes on its
        // own.
        SetField(screen, "ad", null);
        int closed = 0;
        screen.OnSafetyCloseEvent = new UnityEngine.Events.UnityEvent();
        screen.OnSafetyCloseEvent.AddListener(() => closed++);

        screen.Load("GUI");
        EngineLoop.Frames(10);
        Assert.True(SceneManager.GetSceneByName("GUI").isLoaded);

        // SafetyClose is expected to hide the overlay and raise OnSafetyCloseEvent exactly once.
        screen.SafetyClose();
        Assert.False(screen.OverLay.activeSelf);
        Assert.Equal(1, closed);
    }
}
