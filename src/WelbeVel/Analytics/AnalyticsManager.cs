using UnityEngine;

namespace WelbeVel.Analytics
{
    /// <summary>
    /// No analytics service is connected, so every event and screen is written to the log.
    /// </summary>
    public static class AnalyticsManager
    {
        public static void CreateEvent(string category, string action)
        {
            Debug.Log("Analytics event: " + category + " - " + action);
        }

        public static void CreateScreen(string name)
        {
            Debug.Log("Analytics screen: " + name);
        }
    }
}
