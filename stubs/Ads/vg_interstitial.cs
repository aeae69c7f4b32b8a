// Plain stand-in of the interstitial plugin's settings (third-party service, not rebuilt).
public static class vg_interstitial
{
    /// <summary>The store bundle id of the game; empty unless the start sets it.</summary>
    public static string GBundleId = string.Empty;
}
