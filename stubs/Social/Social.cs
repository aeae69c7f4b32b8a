// Plain stand-in for the Unity engine's Social API (sign-in and leaderboard service, not rebuilt): nobody is signed in.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    internal sealed class LocalUser : ILocalUser
    {
        public bool authenticated { get { return false; } }

        /// <summary>
        /// Sign-in always fails here and the callback gets false; in Unity the answer comes from
        /// the active social platform.
        /// </summary>
        public void Authenticate(Action<bool> callback)
        {
            Debug.Log("Social: sign-in is not available");
            if (callback != null) callback(false);
        }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        private static readonly ILocalUser s_LocalUser = new LocalUser();

        public static ILocalUser localUser { get { return s_LocalUser; } }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            if (callback != null) callback(false);
        }

        public static void ShowLeaderboardUI()
        {
            Debug.Log("Social: leaderboards are not available");
        }

        public static void ShowAchievementsUI()
        {
            Debug.Log("Social: achievements are not available");
        }
    }
}
