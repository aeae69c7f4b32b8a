/*
 * A button that, on click, logs an Endless game-mode analytics event and asks LoadInScenes to load
 * endless mode.
 */
using UnityEngine;
using WelbeVel.UI;
using WelbeVel.Analytics;

[RequireComponent(typeof(UIButton))]
public class PlayEndless : MonoBehaviour
{
    protected UIButton UIButton;

    protected virtual void Awake()
    {
        UIButton = GetComponent<UIButton>();
        UIButton.onClick.AddListener(OnClick);
    }

    protected virtual void OnClick()
    {
        AnalyticsManager.CreateEvent("GameModes", "Endless");
        LoadInScenes.Instance.LoadEndless();
    }
}
