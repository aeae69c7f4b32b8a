/*
 * Shows the player's world and friends rank on the Google Play Games leaderboard that matches the
 * current tank's type, and posts endless-mode kills to it. The leaderboard ID comes from the first
 * LeaderboardIDs entry whose TankType matches. While the user is signed out, the best kill count
 * is kept in SecurePlayerPrefs. After sign-in, FetchScore compares that count with the fetched
 * score and reposts it when it is higher.
 */
using UnityEngine;
using UnityEngine.UI;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using WelbeVel;


public class LeaderboardHighscore : MonoBehaviour 
{
    [System.Serializable]
    public class LeaderboardData
    {
        public TankType TankType;
        public string LeaderBoardID;
    }

    public LeaderboardData[] LeaderboardIDs;
    public GameObject NotLoggedInState;
    public GameObject LoggedInState;

    public Text WorldRank;
    public Text SocialRank;
    public Text TankName;

	public bool PostScoreOnStart;


	private void OnEnable()
	{
		bool isLoggedIn = Social.localUser.authenticated;

		NotLoggedInState.SetActive(!isLoggedIn);
		LoggedInState.SetActive(isLoggedIn);

		// Ranks show "-" until the asynchronous loads in FetchScore fill them in.
		WorldRank.text = "-";
		SocialRank.text = "-";
		TankName.text = WelbeVel.Singleton<Database>.Instance.GetTankData(WelbeVel.Singleton<Account>.Instance.CurrentShipIndex).UIFriendlyName;

		if(isLoggedIn)
			FetchScore();

	}

	private void OnDisable()
	{
		WorldRank.text = "-";
		SocialRank.text = "-";
	}

	private void Start()
	{
		if(PostScoreOnStart)
			PostScore(EndlessManager.Instance.TotalWaveStats.Kills);
	}

    public void LogIn()
    {
        Social.localUser.Authenticate(LoggedIn);
    }

    private void LoggedIn(bool state)
    {
        if (state)
        {
            NotLoggedInState.SetActive(false);
            LoggedInState.SetActive(true);

            FetchScore();
        }
	}

	public void ShowLeaderboard()
	{
		Debug.Log("SHOW");
		Social.ShowLeaderboardUI();
	}

	private void PostScore(int kills)
	{
		string leaderboardID = GetLeaderboardID();

		if (!Social.localUser.authenticated)
		{
			// The best kills are saved locally when not signed in so a later fetch can compare and
			// repost them.
			SecurePlayerPrefs.SetInt ("EndlessKills", Mathf.Max(SecurePlayerPrefs.GetInt ("EndlessKills", 0), kills));
		}

		if (string.IsNullOrEmpty(leaderboardID))
		{
			Debug.LogError("Leaderboard ID is empty!");
		}
		
		Social.ReportScore(kills, leaderboardID, (bool success) => 
		{
			Debug.Log("Post score success: " + success);
		});
	}

	private string GetLeaderboardID()
	{
		TankType type = WelbeVel.Singleton<Database>.Instance.Tanks[WelbeVel.Singleton<Account>.Instance.CurrentShipIndex].TankType;

		for (int i = 0; i < LeaderboardIDs.Length; i++) 
		{
			if(type == LeaderboardIDs[i].TankType)
				return LeaderboardIDs[i].LeaderBoardID;
		}
		// No matching entry gives null, which FetchScore treats as nothing to load.
		return null;
	}

	private void FetchScore()
	{
		string leaderboardID = GetLeaderboardID();
		if(string.IsNullOrEmpty(leaderboardID))
			return;
		
		// The public and social loads run independently, and each callback fills only its own rank
		// text.
		PlayGamesPlatform.Instance.LoadScores(
			leaderboardID, 
			LeaderboardStart.PlayerCentered,
			100, 
			LeaderboardCollection.Public, 
			LeaderboardTimeSpan.AllTime, (data) => 
			{
				// A rank of 0 is shown as "-".
				WorldRank.text = data.PlayerScore.rank == 0 ? "-" : data.PlayerScore.rank.ToString();
				Debug.Log("Load global rank success");

				int savedKills = SecurePlayerPrefs.GetInt ("EndlessKills", 0);

				// For example, 40 kills saved offline and 25 on the server reposts 40; the user is
				// signed in at this point, so the local value is not rewritten.
				if (savedKills > data.PlayerScore.value)
				{
					PostScore (savedKills);
				}
			});

		PlayGamesPlatform.Instance.LoadScores(
			leaderboardID, 
			LeaderboardStart.PlayerCentered,
			100, 
			LeaderboardCollection.Social, 
			LeaderboardTimeSpan.AllTime, (data) => 
			{
				SocialRank.text = data.PlayerScore.rank == 0 ? "-" : data.PlayerScore.rank.ToString();
				Debug.Log("Load social rank success");
			});
    }
}
