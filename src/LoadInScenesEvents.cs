/*
 * Static event hub: each method raises its event with the given value and does nothing when no
 * handler is subscribed.
 */
using BehaviorDesigner.Runtime;
using UnityEngine;

public class LoadInScenesEvents : MonoBehaviour
{
    public delegate void GenericDelegate<T>(T item);
    public delegate void Event();

    public static event GenericDelegate<int> SetCampaign;
    public static event GenericDelegate<int> SetMission;
    public static event GenericDelegate<SharedInt> SetDifficulty;
    public static event Event loadNextMission;
    public static event Event restartMission;

    public static void Campain(int value)
    {
        if (SetCampaign != null)
            SetCampaign(value);
    }
    public static void Mission(int value)
    {
        if (SetMission != null)
            SetMission(value);
    }
    public static void Difficulty(int value)
    {
        // The int is passed where a SharedInt is expected, relying on an implicit conversion from
        // int to SharedInt.
        if (SetDifficulty != null)
            SetDifficulty(value);
    }

    public static void NextMission()
    {
        if (loadNextMission != null)
            loadNextMission();
    }
    public static void RestartLevel()
    {
        if (restartMission != null)
            restartMission();
    }
}
