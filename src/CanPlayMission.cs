/*
 * Drives the mission-select screen: numbered mission buttons, episode pages in a UISwitchMenu,
 * difficulty toggles and a rewarded-video unlock. Start caches the unlocked level count, sets
 * button states and click listeners, then opens the episode that holds the highest unlocked
 * mission. Page, button and video-unlock choices go through SetMission, which stores the 1-based
 * selectedLevel and reports it to EventManager. For an unlocked mission it also refreshes the
 * difficulty widgets. StartMission launches selectedLevel only if the current ship fits and the
 * mission is unlocked.
 */
using UnityEngine;
using UnityEngine.UI;
using WelbeVel;
using WelbeVel.UI;
using System;
using System.Collections.Generic;
using WelbeVel.Utility;
using WelbeVel.Ads;
using WelbeVel.Analytics;

public class CanPlayMission : MonoBehaviour
{
    #region Public Properties
    /// <summary>
    /// The toggle group used to change difficulty.
    /// </summary>
    public UIToggleGroup DifficultyToggleGroup;
    #endregion

    #region Private Properties
    /// <summary>
    /// The current unlocked level.
    /// </summary>
    int currentLevel;
    /// <summary>
    /// The button that should go grey.
    /// </summary>
    ButtonStateGroup lastButton;
    /// <summary>
    /// Reference to the switch menu script.
    /// </summary>
    protected UISwitchMenu _switchMenu;
    #endregion

    #region UI
    [Header("UI")]
    public Text EpisodeNumber;
    [Space]
    public GameObject NormalCompleted;
    public GameObject HardCompleted;
    public GameObject VeteranCompleted;
    public GameObject HardLocked;
    public GameObject VeteranLocked;
    public UIButton HardButton;
    public UIButton VeteranButton;
    [Space]
    public UIButton UnlockMissionVideoAd;
    #endregion

    /// <summary>
    /// A 1-based mission number, equal to the button index plus one, set by SetMission and read by
    /// the difficulty UI, the video unlock and StartMission.
    /// </summary>
    int selectedLevel;
    int selectedCampaign;

    public List<ButtonStateGroup> buttons = new List<ButtonStateGroup>();

    /// <summary>
    /// Hooks up the page change, the difficulty toggle and the video-unlock button. It also asks
    /// the ad handler to preload a rewarded video when none is available yet.
    /// </summary>
    protected virtual void Awake()
    {
        _switchMenu = GetComponent<UISwitchMenu>();
        _switchMenu.OnIndexChanged.AddListener(OnMenuChanged);
        //assign events
        if (DifficultyToggleGroup != null)
        {
            DifficultyToggleGroup.OnSelected += OnDifficultyChanged;
        }
        
        if (UnlockMissionVideoAd != null)
        {
            UnlockMissionVideoAd.onClick.AddListener(OnUnlockMissionVideoAd);
        }

        if (HeyzapHandler.Instance != null && !HeyzapHandler.Instance.IsRewardedVideoAvailable())
        {
            HeyzapHandler.Instance.PreloadRewardedVideoAd();
        }
    }

    void Start()
    {
        // Cached once here; SetMission and OnMenuChanged compare against this copy rather than
        // re-reading LevelManager.
        currentLevel = LevelManager.Instance.UnlockedLevels;

        SetButtonsActive();
        SetButtonsOnClickEvents();
        // This shows the episode holding the highest unlocked mission; for example, 5 unlocked
        // missions give mission 5, which is in episode 1.
        SetEpisode(currentLevel);

        DifficultyToggleGroup.SelectedIndex = WelbeVel.Singleton<LoadInScenes>.Instance.Difficulty;
    }

    /// <summary>
    /// Picks the episode page from the level count and then selects that mission. The bounds match
    /// the clamp ranges in OnMenuChanged: levels 1 to 3 are page 0, 4 to 10 page 1, 11 to 17 page
    /// 2, 18 to 24 page 3, 25 to 28 page 4, 29 to 35 page 5, and 36 on page 6. For example, 12
    /// selects page 2 and calls SetMission(11), which makes mission 12 the selection.
    /// </summary>
    protected void SetEpisode(int currentLevel)
    {
        // temporary hardcode
        if (currentLevel < 4)
        {
            _switchMenu.SetSelection(0);
        }
        else if (currentLevel < 11)
        {
            _switchMenu.SetSelection(1);
        }
        else if (currentLevel < 18)
        {
            _switchMenu.SetSelection(2);
        }
        else if (currentLevel < 25)
        {
            _switchMenu.SetSelection(3);
        }
        else if (currentLevel < 29)
        {
            _switchMenu.SetSelection(4);
        }
        else if(currentLevel < 36)
        {
            _switchMenu.SetSelection(5);
        }
        else
        {
            _switchMenu.SetSelection(6);
        }

        SetMission(currentLevel - 1);
    }

    protected void SetButtonsOnClickEvents()
    {
        //set them to change when a button is clicked
        for (int i = 0; i < buttons.Count; i++)
        {
            // Takes a fresh copy each pass because a for loop shares one i across iterations;
            // capturing i itself would hand every button the final count.
            int tempInt = i;
            buttons[i].OnClick.AddListener(() => SetMission(tempInt));
        }
    }
    /// <summary>
    /// Runs when the switch menu's page changes. It reports the campaign index and fills the
    /// episode title by replacing % in the localized text with the 1-based page number. It then
    /// selects a mission inside that page's range.
    /// </summary>
    protected void OnMenuChanged(int index)
    {
        RectTransform rectT = _switchMenu.Menus[index];

        EventManager.SetCampain(index);
        
        if (EpisodeNumber != null)
        {
            EpisodeNumber.text = I2.Loc.ScriptLocalization.Get("Missions Screen/Episode Text").Replace("%", (index + 1).ToString());
        }

        int level = currentLevel - 1;


        //temporary hack
        switch (index)
        {
            // The clamp keeps the selection on this page. With 12 levels unlocked (level 11), page
            // 1 gives Clamp(11, 3, 9) = 9, which is mission 10. Page 3 gives 17, mission 18, which
            // lies past the unlocked count, so SetMission records it but selects no button.
            case 0:
                SetMission(Mathf.Clamp(level,0,2));
                break;
            case 1:
                SetMission(Mathf.Clamp(level, 3, 9));
                break;
            case 2:
                SetMission(Mathf.Clamp(level, 10, 16));
                break;
            case 3:
                SetMission(Mathf.Clamp(level, 17, 23));
                break;
            case 4:
                SetMission(Mathf.Clamp(level, 24, 27));
                break;
            case 5:
                SetMission(Mathf.Clamp(level, 28, 34));
                break;
            case 6:
                SetMission(Mathf.Clamp(level, 35, 41));
                break;

        }
    }
    /// <summary>
    /// Refreshes the completed and locked markers for normal, hard and veteran (difficulties 0, 1
    /// and 2) of selectedLevel, which must already be set. index is 0-based, so index + 1 asks
    /// LevelManager about that same mission. Hard needs an unlock count above 0 and veteran one
    /// above 1, each only if the mission defines that difficulty.
    /// </summary>
    protected void SetDifficultyUnlockedUI(int index)
    {
        if (LevelManager.Instance != null)
        {
            int difficultyUnlocked = LevelManager.Instance.GetDifficultyUnlocked(index + 1);
            MissionDataObject mission = Singleton<Database>.Instance.GetMission(selectedLevel);

            bool isCompleted = LevelManager.IsLevelCompleted(selectedLevel, 0);

            if (NormalCompleted != null)
            {
                NormalCompleted.SetActive(isCompleted);
            }
            bool hasDifficulty = mission.HasDifficulty(1);
            isCompleted = LevelManager.IsLevelCompleted(selectedLevel, 1);

            if(UnlockMissionVideoAd != null)
            {
                // The video unlock stays usable while the mission has a hard mode and fewer than 3
                // difficulty unlocks are recorded.
                UnlockMissionVideoAd.Interactable = hasDifficulty && difficultyUnlocked < 3;
            }

            if (HardCompleted != null)
            {
                HardCompleted.SetActive(isCompleted && hasDifficulty);
            }

            if (HardButton != null)
            {
                bool isUnlocked = difficultyUnlocked > 0 && hasDifficulty;
                HardButton.Interactable = isUnlocked;
                HardLocked.SetActive(!isUnlocked);
            }

            bool hasVeteranDifficulty = mission.HasDifficulty(2);
            isCompleted = LevelManager.IsLevelCompleted(selectedLevel, 2);

            if (VeteranCompleted != null)
            {
                VeteranCompleted.SetActive(isCompleted && hasVeteranDifficulty);
            }

            if (VeteranButton != null)
            {
                bool isUnlocked = difficultyUnlocked > 1 && hasVeteranDifficulty;
                VeteranButton.Interactable = isUnlocked;
                VeteranLocked.SetActive(!isUnlocked);
            }

            // Steps the stored difficulty down to the highest one this mission allows. The checks
            // run veteran first, then hard, so a drop can cascade: difficulty 2 with an unlock
            // count of 0 becomes 1 and then 0.
            int selectedDifficulty = WelbeVel.Singleton<LoadInScenes>.Instance.Difficulty;

            if (selectedDifficulty == 2)
            {
                if (!hasVeteranDifficulty || difficultyUnlocked < 2)
                {
                    selectedDifficulty = 1;
                }
            }

            if (selectedDifficulty == 1)
            {
                if (!hasDifficulty || difficultyUnlocked < 1)
                {
                    selectedDifficulty = 0;
                }
            }

            // Only a changed difficulty is written back; it is mirrored on the toggle group and
            // re-announced with the mission.
            if (selectedDifficulty != WelbeVel.Singleton<LoadInScenes>.Instance.Difficulty)
            {
                WelbeVel.Singleton<LoadInScenes>.Instance.Difficulty = selectedDifficulty;
                DifficultyToggleGroup.SelectedIndex = selectedDifficulty;
                EventManager.SetMission(selectedLevel);
            }
        }
    }

    protected void OnDifficultyChanged(int index)
    {
        EventManager.SetDifficulty(index);
        EventManager.SetMission(selectedLevel);
    }

    public void StartMission()
    {
        bool launch = true;
        Debug.Log("Starting mission!");
        // Missions from 29 on, the last two episode pages, launch only with ship indices 7 to 10;
        // any other ship opens the WrongMechMessage menu instead.
        if (selectedLevel >= 29)
        {
            int shipIndex = Account.Instance.CurrentShipIndex;

            if (!(shipIndex == 7 || shipIndex == 8 || shipIndex == 9 || shipIndex == 10))
            {
                MenuManager.Instance.OpenMenu("WrongMechMessage", false, true);
                launch = false;
            }
        }

        if (launch)
        {
            // selectedLevel can exceed the unlocked count when a page change clamped the selection
            // upward, as traced in OnMenuChanged; such a mission doesn't start.
            if (selectedLevel > LevelManager.Instance.UnlockedLevels)
            {
                Debug.Log("Level to low.");
                return;
            }
            Debug.Log("Trying to load mission.");
            WelbeVel.Singleton<Account>.Instance.SaveShipIndex();
            WelbeVel.Singleton<LoadInScenes>.Instance.ShowAdvertisement = false;
            WelbeVel.Singleton<LoadInScenes>.Instance.StartScenes();
        }
    }

    /// <summary>
    /// Takes a 0-based button index and stores index + 1 as selectedLevel first, because
    /// SetDifficultyUnlockedUI reads it. Only unlocked missions (index below currentLevel) move the
    /// highlight: the previous button returns to Active, this one becomes Selected, and it is
    /// remembered for the next call.
    /// </summary>
    protected void SetMission(int index)
    {
        selectedLevel = index + 1;

        EventManager.SetMission(index + 1);
        
        if (index < currentLevel)
        {
            if (lastButton)
            {
                lastButton.SetState(State.Active);
            }

            buttons[index].SetState(State.Selected);
            lastButton = buttons[index];

            SetDifficultyUnlockedUI(index);
        }
    }

    private void SetButtonsActive()
    {
        Debug.LogError("Are you 42 yet?: " + LevelManager.Instance.UnlockedLevels);
        //set ui to correct tile states:
        for (int i = 0; i < buttons.Count; i++)
        {
            buttons[i].SetText((i + 1).ToString());

            // With 5 levels unlocked, buttons 0 to 4 (missions 1 to 5) are Active and the rest are
            // InActive.
            if (i < LevelManager.Instance.UnlockedLevels) buttons[i].SetState(State.Active);
            else buttons[i].SetState(State.InActive);
        }
    }

    private void OnUnlockMissionVideoAd()
    {
        AnalyticsManager.CreateEvent("VideoRewards", "Unlocked Difficulty Mission");
        VideoAdHandler.ShowRewardVideo(UnlockedMissionDifficulty);
    }

    private void UnlockedMissionDifficulty()
    {
        // Records the unlock, then redraws the widgets; selectedLevel - 1 turns the mission number
        // back into the 0-based index SetDifficultyUnlockedUI expects.
        LevelManager.Instance.UnlockedMissionDifficulty(selectedLevel);
        SetDifficultyUnlockedUI(selectedLevel - 1);
    }
}
