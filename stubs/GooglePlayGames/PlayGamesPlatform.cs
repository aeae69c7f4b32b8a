// Plain stand-in of the Google Play Games sign-in and leaderboard service (third-party service, not rebuilt).
using System;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames
{
    /// <summary>No service is reached: every leaderboard load answers NotAuthorized with an empty score.</summary>
    public class PlayGamesPlatform
    {
        public static readonly PlayGamesPlatform Instance = new PlayGamesPlatform();

        public void LoadScores(string leaderboardId, LeaderboardStart start, int rowCount, LeaderboardCollection collection, LeaderboardTimeSpan timeSpan, Action<LeaderboardScoreData> callback)
        {
            callback(new LeaderboardScoreData(ResponseStatus.NotAuthorized));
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
    public enum LeaderboardStart { TopScores, PlayerCentered }

    public enum LeaderboardCollection { Public, Social }

    public enum LeaderboardTimeSpan { Daily, Weekly, AllTime }

    public enum ResponseStatus { Success, NotAuthorized }

    public class LeaderboardScoreData
    {
        public LeaderboardScoreData(ResponseStatus status)
        {
            Status = status;
        }

        public ResponseStatus Status { get; private set; }
        public bool Valid { get { return Status == ResponseStatus.Success; } }
        /// <summary>The signed-in player's score; empty (rank 0) when nothing was loaded.</summary>
        public PlayGamesScore PlayerScore { get; } = new PlayGamesScore();
    }
}
