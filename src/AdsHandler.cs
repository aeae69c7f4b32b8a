using System;
using System.Collections.Generic;
using WelbeVel.IAP;
using WelbeVel.IAP.Products;

/// <summary>
/// Shows interstitial ads through the ad network and reports their end through onContinue or
/// handleFailed. A purchase turns ads off.
/// </summary>
public class AdsHandler : WelbeVel.Singleton<AdsHandler>
{
    public Action onContinue;
    public Action handleFailed;

    /// <summary>
    /// True once the player has bought any product (or the account has ads switched off).
    /// </summary>
    public bool NoAds
    {
        get
        {
            if (Account.Instance != null && !Account.Instance.CanShowAd)
                return true;

            if (IAPManager.Instance == null)
                return false;

            List<IAPProduct> products = IAPManager.Instance.GetAllProducts();
            return products.Exists(x => x != null && x.IsPurchased);
        }
    }

    /// <summary>
    /// Shows an ad and returns the network it came from; with ads off or no network, handleFailed
    /// is called at once and None is returned.
    /// </summary>
    public AdType LoadAd()
    {
        if (NoAds || HeyzapHandler.Instance == null)
        {
            if (handleFailed != null)
                handleFailed();
            return AdType.None;
        }

        HeyzapHandler.Instance.OnRewardedVideoAdResultComplete += OnAdComplete;
        HeyzapHandler.Instance.OnRewardedVideoAdShowFailed += OnAdFailed;

        if (!HeyzapHandler.Instance.IsRewardedVideoAvailable())
            HeyzapHandler.Instance.PreloadRewardedVideoAd();

        HeyzapHandler.Instance.ShowRewardedVideoAds();
        return AdType.Hezap;
    }

    private void RemoveAdListeners()
    {
        HeyzapHandler.Instance.OnRewardedVideoAdResultComplete -= OnAdComplete;
        HeyzapHandler.Instance.OnRewardedVideoAdShowFailed -= OnAdFailed;
    }

    private void OnAdComplete(string name)
    {
        RemoveAdListeners();
        if (onContinue != null)
            onContinue();
    }

    private void OnAdFailed(string name)
    {
        RemoveAdListeners();
        if (handleFailed != null)
            handleFailed();
    }
}
