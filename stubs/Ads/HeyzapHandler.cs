// Plain stand-in of the ad SDK wrapper (third-party service, not rebuilt): rewarded videos count as available and watched.
using System;
using UnityEngine;

public class HeyzapHandler : MonoBehaviour
{
    public enum BannerPosition { Top }

    public static HeyzapHandler Instance { get; private set; }

    /// <summary>Raised with the ad tag when a rewarded video was watched to the end.</summary>
    public event Action<string> OnRewardedVideoAdResultComplete;
    /// <summary>Raised with the ad tag when a rewarded video could not be shown; the stand-in never fails.</summary>
    public event Action<string> OnRewardedVideoAdShowFailed;

    int videoShownFrame = -1;

    void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }

    public bool IsRewardedVideoAvailable()
    {
        return true;
    }

    public void PreloadRewardedVideoAd()
    {
    }

    /// <summary>Shows the video; it reports complete in a later frame.</summary>
    public void ShowRewardedVideoAds()
    {
        videoShownFrame = Time.frameCount;
    }

    void Update()
    {
        if (videoShownFrame < 0 || Time.frameCount <= videoShownFrame)
            return;
        videoShownFrame = -1;
        if (OnRewardedVideoAdResultComplete != null)
            OnRewardedVideoAdResultComplete("default");
    }

    public void ShowBannerAd(BannerPosition position, string tag)
    {
    }

    public void HideBannerAd()
    {
    }
}
