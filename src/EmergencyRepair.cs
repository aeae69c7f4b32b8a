/*
 * Handles the emergency-repair prompt. Watching the reward video logs analytics, clears the
 * advertisement flag, repairs the ship through EventManager and closes the menu. Declining reports
 * the player killed, closes the menu and plays the death of the first PlayerHealth found.
 */
using WelbeVel.Analytics;
using WelbeVel.Ads;
using WelbeVel.UI;
using UnityEngine;

public class EmergencyRepair : MonoBehaviour
{
    public void WatchAd()
    {
        VideoAdHandler.ShowRewardVideo(OnAdComplete);
    }

    void OnAdComplete()
    {
        AnalyticsManager.CreateEvent("VideoRewards", "Endless Emergency Repair");
        LoadInScenes.Instance.ShowAdvertisement = false;
        EventManager.EmergencyRepairShip();
        MenuManager.Instance.CloseMenu("EmergencyRepair");
    }

    public void Close()
    {
        EventManager.PlayerKilled();
        MenuManager.Instance.CloseMenu("EmergencyRepair");
        PlayerHealth player = GameObject.FindObjectOfType<PlayerHealth>();
        // Nothing plays if no PlayerHealth exists in the scene.
        if (player != null)
        {
            player.PlayDeath();
        }
    }
}
