using UnityEngine;
using WelbeVel.Audio;
using WelbeVel.IAP;
using WelbeVel.LoadingScreen;
using WelbeVel.Quality;
using WelbeVel.UI;
using Xunit;

public class BootTests : GameTest
{
    [Fact]
    public void BootWakesTheSingletonsWithSavedStateAndTheyAnswerEvents()
    {
        // Saved before Boot so the Account loads 40 from prefs rather than starting from its own
        // value.
        SecurePlayerPrefs.SetInt("HardCurrency", 40);
        PlayerPrefs.Save();
        EngineLoop.Reset();

        Boot();

        Assert.NotNull(Database.Instance);
        Assert.NotNull(LevelManager.Instance);
        Assert.NotNull(LoadInScenes.Instance);
        Assert.NotNull(LoadingScreen.Instance);
        Assert.NotNull(MenuManager.Instance);
        Assert.NotNull(IAPManager.Instance);
        Assert.NotNull(AudioManager.Instance);
        Assert.NotNull(QualityManager.Instance);
        Assert.Equal(40, Account.Instance.HardCurrency);

        // A 2.9 pickup adds 2, so fractional gold is truncated, not rounded (rounding would give
        // 43).
        EventManager.Pickup(PickupType.Gold, 2.9f);
        Assert.Equal(42, Account.Instance.HardCurrency);
    }
}
