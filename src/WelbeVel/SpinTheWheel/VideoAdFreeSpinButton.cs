/*
 * Adds one spin to the assigned wheel each time the player finishes a rewarded video started from
 * this button, and logs an analytics event for it. It also preloads a rewarded ad on Awake if none
 * is ready.
 */
using UnityEngine;
using WelbeVel;
using WelbeVel.UI;
using WelbeVel.Analytics;
using WelbeVel.SpinTheWheel;

namespace WelbeVel.SpinTheWheel
{
    [RequireComponent(typeof (UIButton))]
    public class VideoAdFreeSpinButton : MonoBehaviour
    {
        public SpinTheWheelBase SpinTheWheelObject;
        protected UIButton button;

        protected virtual void Awake()
        {
            button = GetComponent<UIButton>();
            button.onClick.AddListener(OnClick);

            if (HeyzapHandler.Instance != null && !HeyzapHandler.Instance.IsRewardedVideoAvailable())
            {
                HeyzapHandler.Instance.PreloadRewardedVideoAd();
            }
        }

        protected virtual void OnClick()
        {
            WelbeVel.Ads.VideoAdHandler.ShowRewardVideo(()=>
            {
                AnalyticsManager.CreateEvent("VideoRewards", "Free Spin");
                // The increment goes through the SpinCount setter, which notifies listeners and
                // saves.
                SpinTheWheelObject.SpinCount++;
            });
        }
    }
}
