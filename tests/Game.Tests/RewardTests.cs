/*
 * Drives the daily reward, spin wheel, video reward and quality settings menus through booted game
 * frames. Each menu object is built inactive, its fields are wired the way the scene would set
 * them, and then it is woken. The daily reward tests share one three-entry reward table that every
 * mediator gets. They simulate a later day by saving an earlier last-rewarded day to player prefs,
 * saving prefs, resetting the engine loop and booting again, so a restarted test sees only what
 * was written before the reset. Assertions read account currencies, saved prefs and whether card
 * and button objects are active.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.Ads;
using WelbeVel.GamerServices.DailyReward;
using WelbeVel.GamerServices.DailyReward.Model;
using WelbeVel.GamerServices.DailyReward.Service;
using WelbeVel.GamerServices.DailyReward.View;
using WelbeVel.Quality.UI;
using WelbeVel.ShaderFx;
using WelbeVel.SpinTheWheel;
using WelbeVel.UI;
using WelbeVel.Utility;
using Xunit;

public class RewardTests : GameTest
{
    /// <summary>
    /// Card i pays entry i: card 0 gives 100 soft currency, card 1 gives 5 hard currency, and card
    /// 2 unlocks the ship with ShipName T1, checked through the garage's current item. The model
    /// tests take MaxDays from this table's length, which is 3.
    /// </summary>
    static readonly RewardModel[] Rewards =
    {
        new RewardModel { Name = "Cash", Amount = 100, RewardType = RewardType.Money },
        new RewardModel { Name = "Gold", Amount = 5, RewardType = RewardType.Gold },
        new RewardModel { Name = "Tiger", Amount = 1, RewardType = RewardType.Ship1, ShipName = "T1" },
    };

    /// <summary>
    /// The menu scene's daily rewards: the "DailyRewards" menu (cards and their mediator) and the
    /// message object that opens it, each with its own mediator.
    /// </summary>
    static DailyRewardUI DailyRewards()
    {
        RectTransform menu = IapScene.Menu("DailyRewards");
        DailyRewardUI ui = menu.gameObject.AddComponent<DailyRewardUI>();
        ui.dailyCards = new DailyCard[Rewards.Length];
        // There is one card per reward entry. The tests tell a card's state by which of its
        // Claimed, Locked and Current children is active. The Claim button sits under Current, so
        // it leaves the hierarchy whenever Current is hidden.
        for (int i = 0; i < Rewards.Length; i++)
        {
            DailyCard card = IapScene.Add<DailyCard>("Day" + i, ui);
            card.UnlockedCard = IapScene.Add<RectTransform>("Claimed", card).gameObject;
            card.LockedCard = IapScene.Add<RectTransform>("Locked", card).gameObject;
            card.CurrentCard = IapScene.Add<RectTransform>("Current", card).gameObject;
            card.CurrentButton = IapScene.Add<UIButton>("Claim", card.CurrentCard.transform);
            // For card 0 this template is asserted to read "Day 1: 100 Cash", so the shown card
            // number is one-based while the card index is zero-based.
            card.CardExpression = new[] { new PageExpressionInfo { PageText = IapScene.Add<Text>("Text", card), PageExpression = "{Localise} {CardNumber}: {Ammount} {Titel}" } };
            card.CloseMenu = "DailyRewards";
            ui.dailyCards[i] = card;
        }
        Mediator(menu.gameObject);

        // The message is created inactive and only activated after RewardMenu and its mediator are
        // set, so its wake-up code already sees both.
        DailyRewardMessage message = IapScene.Inactive<DailyRewardMessage>("DailyRewardMessage");
        message.RewardMenu = "DailyRewards";
        Mediator(message.gameObject).gameObject.SetActive(true);
        return ui;
    }

    /// <summary>
    /// Every mediator here gets the same shared reward table and ResetAfterAbscence set to true.
    /// The missed-day test expects the streak to start over under that setting.
    /// </summary>
    static DailyRewardMediator Mediator(GameObject go)
    {
        DailyRewardMediator mediator = go.AddComponent<DailyRewardMediator>();
        mediator.Rewards = Rewards;
        mediator.ResetAfterAbscence = true;
        return mediator;
    }

    /// <summary>A restart on a later day: the last reward is saved as given that many days ago.</summary>
    static void RestartDaysLater(int days)
    {
        // The day is written through PlayerPrefsLoadSave and prefs are saved before the loop is
        // reset and booted again, so the new boot starts from that saved day.
        new DailyRewardService { LoadSave = new PlayerPrefsLoadSave() }.SaveLastRewardedDay(DateTime.Now.AddDays(-days));
        PlayerPrefs.Save();
        EngineLoop.Reset();
        Boot();
    }

    static bool MenuOpen()
    {
        // Open means the menu rect registered under "DailyRewards" is itself active, read through
        // MenuManager rather than through the rect the builder returned.
        return MenuManager.Instance.GetMenuInfo("DailyRewards").MenuRect.gameObject.activeSelf;
    }

    /// <summary>
    /// Checks one claim cycle. The card must be current before the click. Afterwards it shows
    /// Claimed, and its Claim button is no longer active in the hierarchy.
    /// </summary>
    static void ClaimCard(DailyCard card)
    {
        Assert.True(card.CurrentCard.activeSelf);
        IapScene.Click(card.CurrentButton);
        Assert.True(card.UnlockedCard.activeSelf);
        Assert.False(card.CurrentButton.gameObject.activeInHierarchy);
    }

    [Fact]
    public void EachNewDayOpensTheRewardsOnceAndTheNextCardPaysMoneyGoldThenAShip()
    {
        // On first boot the menu stays shut until 101 frames have run. It then opens with card 0
        // current and card 1 locked.
        Boot();
        DailyRewardUI ui = DailyRewards();
        Assert.False(MenuOpen());
        EngineLoop.Frames(101);
        Assert.True(MenuOpen());
        Assert.Equal("Day 1: 100 Cash", ui.dailyCards[0].CardExpression[0].PageText.text);
        Assert.True(ui.dailyCards[1].LockedCard.activeSelf);
        ClaimCard(ui.dailyCards[0]);
        Assert.Equal(100, Account.Instance.SoftCurrency);
        // Once today's card is claimed, more frames on the same day must not reopen the menu.
        EngineLoop.Frames(101);
        Assert.False(MenuOpen());

        // Restarting with no change of day saves prefs, resets the loop and reboots, and the
        // rewards menu must stay shut.
        PlayerPrefs.Save();
        EngineLoop.Reset();
        Boot();
        ui = DailyRewards();
        EngineLoop.Frames(101);
        Assert.False(MenuOpen());

        // One day later card 0 is shown as already claimed and card 1 is the current one, paying 5
        // hard currency.
        RestartDaysLater(1);
        ui = DailyRewards();
        EngineLoop.Frames(101);
        Assert.True(MenuOpen());
        Assert.True(ui.dailyCards[0].UnlockedCard.activeSelf);
        ClaimCard(ui.dailyCards[1]);
        Assert.Equal(5, Account.Instance.HardCurrency);

        RestartDaysLater(1);
        // The garage is built before the rewards so the unlock paid by card 2 can be checked on
        // its current item and through IapScene.SavedUnlocked.
        WelbeVel.Garage.GarageMenu garage = IapScene.Garage();
        ui = DailyRewards();
        EngineLoop.Frames(101);
        ClaimCard(ui.dailyCards[2]);
        Assert.True(garage.CurrentItem.ShipStats.Unlocked);
        Assert.True(IapScene.SavedUnlocked());
    }

    /// <summary>
    /// A stub view that only counts UpdateView calls. Its other members do nothing, so the count is
    /// the only visible effect a mediator has on it.
    /// </summary>
    class CountingView : MonoBehaviour, IDailyRewardView
    {
        public int Updates;
        public event Action<int> ClaimReward;
        public IDailyRewardModel Model { get; set; }
        public void SetRewards(RewardModel[] rewards) { }
        public void ShowAvailable() { }
        public void UpdateView() { Updates++; }
    }

    [Fact]
    public void AMediatorsViewHearsEachClaimOnceAndNoneOnceItIsGone()
    {
        Boot();
        CountingView view = IapScene.Inactive<CountingView>("Rewards");
        Mediator(view.gameObject);
        view.gameObject.SetActive(true);
        // The baseline is read after waking, so any updates made while the view is activated don't
        // count toward the checks below.
        int updates = view.Updates;
        // A new model, never handed to the mediator, makes the claim, and the view must still be
        // updated exactly once.
        new DailyRewardModel { MaxDays = Rewards.Length }.ClaimReward(0);
        Assert.Equal(updates + 1, view.Updates);

        // Object.Destroy takes effect only after the current frame, hence the Frame call. After
        // it, a further claim must leave the count unchanged.
        UnityEngine.Object.Destroy(view.gameObject);
        EngineLoop.Frame();
        new DailyRewardModel { MaxDays = Rewards.Length }.ClaimReward(1);
        Assert.Equal(updates + 1, view.Updates);
    }

    [Fact]
    public void AMissedDayStartsTheStreakOverWithNoCardClaimed()
    {
        // Days 0 and 1 are claimed, the current day is saved as 2, and the last reward is dated
        // three days back, so the streak has a gap.
        DailyRewardModel claimed = new DailyRewardModel { MaxDays = Rewards.Length };
        claimed.ClaimReward(0);
        claimed.ClaimReward(1);
        new DailyRewardService { LoadSave = new PlayerPrefsLoadSave() }.SaveCurrentDay(2);
        RestartDaysLater(3);
        DailyRewardUI ui = DailyRewards();
        EngineLoop.Frames(101);

        // Both later cards show locked and card 0 is claimable again. It pays the first entry's
        // 100 soft currency, so the streak started over.
        Assert.True(ui.dailyCards[2].LockedCard.activeSelf);
        Assert.True(ui.dailyCards[1].LockedCard.activeSelf);
        ClaimCard(ui.dailyCards[0]);
        Assert.Equal(100, Account.Instance.SoftCurrency);
    }

    /// <summary>The wheel of the spin menu: slices of the given weights paying 10, 20, 30... soft currency.</summary>
    static DailySpin Wheel(params float[] weights)
    {
        DailySpin spin = IapScene.Inactive<DailySpin>("DailySpin");
        spin.Wheel = IapScene.Add<RectTransform>("Wheel", spin).gameObject;
        spin.WheelImage = spin.Wheel.AddComponent<Image>();
        spin.WaveFx = IapScene.Add<WaveFx>("Wave", spin);
        spin.Button = IapScene.Add<UIButton>("Spin", spin);
        spin.SpinCounterText = IapScene.Add<Text>("Count", spin);
        // Spin waits 60 frames after each click for the spin to finish and pay out.
        spin.duration = 1f;
        spin.WheelItems = new WheelItemBase[weights.Length];
        for (int i = 0; i < weights.Length; i++)
        {
            spin.WheelItems[i] = IapScene.Add<WheelItemBase>("Item" + i, spin.Wheel.transform);
            // Slice i pays 10*(i+1). With weights (0, 2, 0) only slice 1 can win, so the first
            // test's single spin must pay 20.
            spin.WheelItems[i].ChancesOfWinning = weights[i];
            spin.WheelItems[i].Amount = 10 * (i + 1);
        }
        spin.gameObject.SetActive(true);
        return spin;
    }

    static void Spin(DailySpin spin)
    {
        IapScene.Click(spin.Button);
        EngineLoop.Frames(60);
    }

    [Fact]
    public void TheWheelPaysAWeightedPrizePerSpinAndAVideoAddsASpin()
    {
        Boot();
        DailySpin spin = Wheel(0, 2, 0);
        // A new wheel starts with 3 spins, shown as the counter text.
        Assert.Equal("3", spin.SpinCounterText.text);

        Spin(spin);
        Assert.Equal(20, Account.Instance.SoftCurrency);
        Assert.Equal("2", spin.SpinCounterText.text);
        Assert.True(spin.Button.Interactable);

        // The free-spin video button is wired to the wheel before it wakes. Right after its click
        // SpinCount is still 2, and the added spin shows as "3" only after a frame has run.
        VideoAdFreeSpinButton video = IapScene.Inactive<VideoAdFreeSpinButton>("FreeSpin");
        video.SpinTheWheelObject = spin;
        video.gameObject.SetActive(true);
        IapScene.Click(video.GetComponent<UIButton>());
        Assert.Equal(2, spin.SpinCount);
        EngineLoop.Frame();
        Assert.Equal("3", spin.SpinCounterText.text);
    }

    [Fact]
    public void APrizeJustWonHasItsOddsCutOnTheNextSpin()
    {
        Boot();
        // A fixed seed makes the three weighted draws repeat from run to run.
        UnityEngine.Random.InitState(3);
        DailySpin spin = Wheel(1, 1);
        // paid holds the running total and prize the last win, so each loop pass isolates one
        // spin's payout.
        int paid = 0, prize = 0;
        for (int i = 0; i < 3; i++)
        {
            Spin(spin);
            // Weights of 1 cut to a third round to 0, so the other slice wins each time.
            Assert.NotEqual(prize, Account.Instance.SoftCurrency - paid);
            prize = Account.Instance.SoftCurrency - paid;
            paid = Account.Instance.SoftCurrency;
        }
    }

    [Fact]
    public void SpinsRunOutAnInterruptedSpinPaysNothingAndTheNextDayAddsOne()
    {
        // The wheel is deactivated 10 frames into a spin, so that spin never finishes and pays
        // nothing. The wheel starts with 3 spins and three completed spins later leave 0 and pay 3
        // x 10 = 30, so the interrupted spin used none.
        Boot();
        DailySpin spin = Wheel(1);
        IapScene.Click(spin.Button);
        EngineLoop.Frames(10);
        spin.gameObject.SetActive(false);
        EngineLoop.Frames(60);
        Assert.Equal(0, Account.Instance.SoftCurrency);
        spin.gameObject.SetActive(true);
        Spin(spin);
        Spin(spin);
        Spin(spin);
        Assert.Equal(30, Account.Instance.SoftCurrency);
        Assert.Equal("0", spin.SpinCounterText.text);
        Assert.False(spin.Button.Interactable);

        // After a restart with no time passing, the spent count stays at 0.
        PlayerPrefs.Save();
        EngineLoop.Reset();
        Boot();
        Assert.Equal(0, Wheel(1).SpinCount);

        // The next-free-spin time is stored under this key as UTC ticks. Setting it one minute in
        // the past makes the next boot grant one spin and make the button interactable again.
        SecurePlayerPrefs.SetString("SpinTheWheel_NextFreeSpin", DateTime.UtcNow.AddMinutes(-1).Ticks.ToString());
        PlayerPrefs.Save();
        EngineLoop.Reset();
        Boot();
        spin = Wheel(1);
        Assert.Equal(1, spin.SpinCount);
        Assert.True(spin.Button.Interactable);
    }

    /// <summary>
    /// A video button whose reward only counts calls, so a test can see how many watched videos
    /// paid out.
    /// </summary>
    class FreeCardButton : VideoAdButton
    {
        public int Rewards;

        protected override void GetReward()
        {
            Rewards++;
        }
    }

    [Fact]
    public void FreeMoneyIsPaidOnlyOnceTheVideoWasWatched()
    {
        Boot();
        // The video payout is deferred: the click itself pays nothing, and 5 hard currency arrives
        // only after two frames.
        FreeMoneyButton button = IapScene.Inactive<FreeMoneyButton>("FreeGold");
        button.Type = CurrencyType.HardCurrency;
        button.gameObject.SetActive(true);

        IapScene.Click(button);
        Assert.Equal(0, Account.Instance.HardCurrency);
        EngineLoop.Frames(2);
        Assert.Equal(5, Account.Instance.HardCurrency);
    }

    [Fact]
    public void EachVideoUsesAFreeCardSlotUntilNoneAreLeftAcrossARestart()
    {
        // With two slots, each watched video uses one and shows the timer. At 0 the button is not
        // interactable, and after a reset and reboot it still shows 0.
        Boot();
        FreeCardButton button = FreeCards();
        Assert.Equal("2", button.FreeCardsNotificationText.text);

        IapScene.Click(button);
        EngineLoop.Frames(2);
        Assert.Equal(1, button.Rewards);
        Assert.Equal("1", button.FreeCardsNotificationText.text);
        Assert.True(button.Timer.gameObject.activeSelf);
        IapScene.Click(button);
        EngineLoop.Frames(2);
        Assert.Equal(2, button.Rewards);
        Assert.Equal("0", button.FreeCardsNotificationText.text);
        Assert.False(button.GetComponent<UIButton>().Interactable);

        EngineLoop.Reset();
        Boot();
        button = FreeCards();
        Assert.Equal("0", button.FreeCardsNotificationText.text);
        Assert.False(button.GetComponent<UIButton>().Interactable);
    }

    /// <summary>
    /// TotalSlots of 2 sets the starting count. A frame runs after waking before callers read the
    /// count label.
    /// </summary>
    static FreeCardButton FreeCards()
    {
        FreeCardButton button = IapScene.Inactive<FreeCardButton>("FreeCards");
        button.TotalSlots = 2;
        button.NotificationIcon = IapScene.Add<RectTransform>("Icon", button).gameObject;
        button.Timer = IapScene.Add<Image>("Timer", button);
        button.FreeCardsNotificationText = IapScene.Label(button, "Count");
        button.gameObject.SetActive(true);
        EngineLoop.Frame();
        return button;
    }

    [Fact]
    public void QualitySlidersSetTheEngineAndTheSavedStepsComeBackAfterARestart()
    {
        Boot();
        QualitySettingsUI ui = QualityScreen();
        Assert.Equal(3, ui.TextureQuality.value);
        ui.AntiAliasingSilder.value = 2;
        ui.TextureQuality.value = 1;
        Assert.Equal(4, QualitySettings.antiAliasing);
        Assert.Equal(2, QualitySettings.masterTextureLimit);
        // The screen is deactivated before the restart. After the reboot the engine values are
        // already in place before any quality screen exists, and a new screen reads the saved
        // steps back.
        ui.gameObject.SetActive(false);

        EngineLoop.Reset();
        Boot();
        Assert.Equal(4, QualitySettings.antiAliasing);
        Assert.Equal(2, QualitySettings.masterTextureLimit);
        ui = QualityScreen();
        Assert.Equal(2, ui.AntiAliasingSilder.value);
        Assert.Equal(1, ui.TextureQuality.value);
    }

    static QualitySettingsUI QualityScreen()
    {
        QualitySettingsUI ui = IapScene.Inactive<QualitySettingsUI>("Quality");
        ui.AntiAliasingSilder = IapScene.Add<Slider>("AntiAliasing", ui);
        ui.TextureQuality = IapScene.Add<Slider>("Textures", ui);
        // Both sliders top out at 3, so their steps run from 0 to 3.
        ui.AntiAliasingSilder.maxValue = 3;
        ui.TextureQuality.maxValue = 3;
        ui.gameObject.SetActive(true);
        return ui;
    }
}
