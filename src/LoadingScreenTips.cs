/*
 * Sets loading-screen text each time it is enabled, to either an ad tip or a random localised tip.
 * GetTip returns a raw English tip that differs from the one it returned before.
 */
using UnityEngine;
using UnityEngine.UI;
using WelbeVel;
using WelbeVel.Analytics;


public class LoadingScreenTips : MonoBehaviour {

	public Text text;
	int adCounter = 0;

	void OnEnable(){
		string t = string.Empty;
		// The ad chance grows with each non-ad showing. Range(0,100) yields 0–99, so adCounter 0
		// passes only on 0 (1%), 1 gives 34%, 2 gives 67%, and 3 always passes.
		if (AdsHandler.Instance != null && !AdsHandler.Instance.NoAds && UnityEngine.Random.Range (0, 100) <= 33 * adCounter) {
			adCounter = 0;
			t = I2.Loc.ScriptLocalization.Get ("Loading Screen Tips/Tip Ad");
		}else{
			adCounter++;
			int r = -1;
			// Rerolls until r differs from lastTip, the index last returned by GetTip.
			while (r == -1 || r == lastTip) {
				r = UnityEngine.Random.Range (0, Tips.Length);
			}

			t = I2.Loc.ScriptLocalization.Get ("Loading Screen Tips/Tip " + r);
		}
		text.text = t;
	}

	static string[] Tips = new[] {
		"You get a Daily Reward and a Daily Spin every time you log in on a new day!",
		"You can double your reward in the Result Screen by watching a video ad!",
		"You can buy a custom flag for your tank!",
		"You can get Assist Weapons by buying them in the shop, or picking them up in the game.",
		"Endless mode lets you fight an unlimited amount of enemies and places your score on a leaderboard.",
		"Starter packs are available for purchase to boost new players.",
		"Each Mission has 3 difficulties. A new difficulty is unlocked after completing a whole Episode."
	};
	static int lastTip = -1;
	public static string GetTip(){
		int r = -1;
		while (r == -1 || r == lastTip) {
			r = UnityEngine.Random.Range (0, Tips.Length);
		}
		lastTip = r;
		return Tips [r];
	}
}
