/*
 * On click, shows the Social leaderboard if the local user is authenticated. Otherwise it only
 * starts authentication, and because Callback ignores the result, another click is needed to show
 * the board.
 */
using WelbeVel.UI;
using UnityEngine;

[UnityEngine.RequireComponent(typeof (UIButton))]
public class ShowLeaderboardsUI : UnityEngine.MonoBehaviour
{
	protected UIButton UIButton;

	protected virtual void Awake()
	{
		UIButton = GetComponent<UIButton>();
		UIButton.onClick.AddListener(OnClick);
	}

	protected virtual void OnClick()
	{
		if (Social.localUser.authenticated) {
			Social.ShowLeaderboardUI ();
		} else {
			Debug.Log ("Trying to activate");
			if (Social.localUser != null) {
				Debug.Log ("Trying to authenticate");

				Social.localUser.Authenticate (Callback);
			}
		}
	}

	void Callback(bool success){
	}
}
