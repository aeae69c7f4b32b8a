/*
 * Grants Amount of the chosen currency after a rewarded video plays to completion. Awake wires the
 * button click to the video and preloads one if none is ready.
 */
using WelbeVel.Ads;
using WelbeVel.Analytics;
using WelbeVel.UI;
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(UIButton))]
public class FreeMoneyButton : MonoBehaviour
{
    public CurrencyType Type;
    /// <summary>
    /// The default is 5, and the Inspector value overrides it.
    /// </summary>
    public int Amount = 5;
    protected UIButton _button;

    protected void Awake()
    {
        _button = GetComponent<UIButton>();
        _button.onClick.AddListener(Onclick);
        // The null check lets the button exist in scenes without the ad handler. A preload is
        // requested only when no video is ready.
        if (HeyzapHandler.Instance != null && !HeyzapHandler.Instance.IsRewardedVideoAvailable())
        {
            HeyzapHandler.Instance.PreloadRewardedVideoAd();
        }
    }

    protected void Onclick()
    {
        VideoAdHandler.ShowRewardVideo(AddFreeMoney);
    }

    protected void AddFreeMoney()
    {
        // Without an Account nothing is credited, and CurrencyType values other than Hard and Soft
        // credit nothing either. The analytics event is still sent in both cases.
        if (Account.Instance != null)
        {
            switch (Type)
            {
                case CurrencyType.HardCurrency:
                    Account.Instance.HardCurrency += Amount;
                    break;
                case CurrencyType.SoftCurrency:
                    Account.Instance.SoftCurrency += Amount;
                    break;
            }
        }
        AnalyticsManager.CreateEvent("VideoRewards", "Free Gold");
    }
}
