/// <summary>
/// The ad network an interstitial was loaded from.
/// </summary>
public enum AdType
{
    None,
    AdMob,
    UnityAds,
    InHouse,
    FaceBook,
    PageAd,
    Hezap
}
