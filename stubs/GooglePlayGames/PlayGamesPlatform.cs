// Plain stand-in of the Google Play Games sign-in and leaderboard service (third-party service, not rebuilt).
using System;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames
{
    /// <summary>No service is reached: every leaderboard load answers an empty score.</summary>
    public class PlayGamesPlatform
    {
        public static readonly PlayGamesPlatform Instance = new PlayGamesPlatform();

        public void LoadScores(string leaderboardId, LeaderboardStart start, int rowCount, LeaderboardCollection collection, LeaderboardTimeSpan timeSpan, Action<LeaderboardScoreData> callback)
        {
            callback(new LeaderboardScoreData());
        }
    }

    public class PlayGamesScore
    {
        public int rank;
        public long value;
    }
}

namespace GooglePlayGames.BasicApi
{
    public enum LeaderboardStart { PlayerCentered }

    public enum LeaderboardCollection { Public, Social }

    public enum LeaderboardTimeSpan { AllTime }

    public class LeaderboardScoreData
    {
        /// <summary>The signed-in player's score; empty (rank 0) when nothing was loaded.</summary>
        public PlayGamesScore PlayerScore { get; } = new PlayGamesScore();
    }
}
