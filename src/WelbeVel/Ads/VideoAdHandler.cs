/*
 * Shows a rewarded video ad through the HeyzapHandler singleton and runs the caller's action only
 * when the ad completes. Both result handlers are subscribed per request, and whichever one fires
 * unsubscribes both and preloads the next ad.
 */
using System;
using I2.Loc;
using UnityEngine;
using WelbeVel.LoadingScreen;
using WelbeVel.UI;



namespace WelbeVel.Ads
{
	public static class VideoAdHandler
	{
		/// <summary>
		/// Holds the pending reward action. A new request overwrites it, and it is cleared after it
		/// runs.
		/// </summary>
		private static Action callBack;

		public static void ShowRewardVideo(Action cb)
		{
			callBack = cb;

			HeyzapHandler.Instance.OnRewardedVideoAdResultComplete += OnVideoCompleted;
			HeyzapHandler.Instance.OnRewardedVideoAdShowFailed += OnVideoFailed;

			// If no ad is ready, a preload is requested, but the show call below follows at once
			// without waiting for it.
			if (!HeyzapHandler.Instance.IsRewardedVideoAvailable())
			{
				HeyzapHandler.Instance.PreloadRewardedVideoAd();
			}

			HeyzapHandler.Instance.ShowRewardedVideoAds();
		}

		private static void OnVideoCompleted(string name)
		{
			if(callBack != null)
				callBack();
			// Clearing the action means a later completion event cannot grant the same reward
			// twice.
			callBack = null;

			HeyzapHandler.Instance.OnRewardedVideoAdResultComplete -= OnVideoCompleted;
			HeyzapHandler.Instance.OnRewardedVideoAdShowFailed -= OnVideoFailed;
			HeyzapHandler.Instance.PreloadRewardedVideoAd();

			// Only a completed ad starts the loading screen's ad cooldown; a failure does not.
			LoadingScreen.LoadingScreen.Instance.SetAdCooldown();
		}


		private static void OnVideoFailed(string name)
		{
			// When a lookup returns null or empty, the fixed English text is used instead.
			string txt = ScriptLocalization.Get("Messages/Video Ad Error");
			if(string.IsNullOrEmpty(txt)) txt = "Unable to show a video ad";
			string title = ScriptLocalization.Get("Messages/Error Title");
			if(string.IsNullOrEmpty(title)) title = "Error";
			MenuManager.Instance.MessageBox(txt, title, MessageType.Okay);

			HeyzapHandler.Instance.OnRewardedVideoAdShowFailed -= OnVideoFailed;
			HeyzapHandler.Instance.OnRewardedVideoAdResultComplete -= OnVideoCompleted;
			HeyzapHandler.Instance.PreloadRewardedVideoAd();
		}
	}
}
