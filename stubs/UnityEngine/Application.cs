// Stand-in for the Unity engine's Application and Screen (engine host, not rebuilt).
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static bool isEditor { get { return false; } }

        public static bool isPlaying { get { return true; } }

        // The folder named by the environment variable GAME_DATA_PATH, else a folder under the system temp folder.
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                return string.IsNullOrEmpty(path) ? Path.Combine(Path.GetTempPath(), "GameData") : path;
            }
        }

        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }

        // Ends the game as a player would: tells the scripts and saves the prefs (the start calls it when its frames are run).
        public static void Quit()
        {
            foreach (GameObject go in GameObject.Live())
            {
                if (go.activeInHierarchy) go.SendMessage("OnApplicationQuit", null, SendMessageOptions.DontRequireReceiver);
            }
            PlayerPrefs.Save();
        }
    }

    public static class Screen
    {
        public static int width { get; } = 1920;

        public static int height { get; } = 1080;
    }
}
