/*
 * Shows the end-of-difficulty screen and routes its buttons. While enabled it listens for
 * EventManager.OnDifficultyCompleted. It then opens the completion screen plus either the
 * highest-difficulty panel (at difficulty 2 or above) or the offer of a higher difficulty.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using UnityEngine.UI;

public class DifficultyFinished : MonoBehaviour
{
    public GameObject GameCompletedScreen;
    public GameObject HigherDifficultyAvailable;
    public GameObject CompletedHighestDifficulty;
    public Text victoryText;
    SharedInt difficulty;
    public void Start()
    {
    }

    public void OnEnable()
    {
        EventManager.OnDifficultyCompleted += EventManager_OnDifficultyCompleted;
    }

    public void OnDisable()
    {
        EventManager.OnDifficultyCompleted -= EventManager_OnDifficultyCompleted;
    }

    public void LoadMainMenu()
    {
        EventManager.LoadMenu();
    }

    public void LoadNewDifficulty()
    {
        // Raises the difficulty by one, capped at 2, then sets mission 3 and requests the next
        // mission load.
        EventManager.SetDifficulty(Mathf.Min(WelbeVel.Singleton<LoadInScenes>.Instance.Difficulty + 1,2));
        EventManager.SetMission(3);
        EventManager.LoadNextMission();
    }

    public void LoadMissions()
    {
        // The flag is set before LoadMenu so that it is already in place when the menu loads.
        WelbeVel.Singleton<LoadInScenes>.Instance.ShowMissionScreen = true;
        EventManager.LoadMenu();
    }

    void EventManager_OnDifficultyCompleted()
    {
        GameCompletedScreen.SetActive(true);
        if (WelbeVel.Singleton<LoadInScenes>.Instance.Difficulty >= 2)
        {
            CompletedHighestDifficulty.SetActive(true);
        }
        else
        {
            HigherDifficultyAvailable.SetActive(true);
        }
    }
}
