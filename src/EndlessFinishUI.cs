/*
 * Shows the endless-mode result screen for a completed or failed wave. OnEnable picks the wave
 * stats by FailType and fills the inherited kill, drop and repair fields. It then calls
 * SetEndScreenResult to fill the reward bars, pauses time and clears the advertisement flag. While
 * enabled, Account changes keep the currency labels current. A completed wave credits its base
 * rewards at once and again if the reward video is watched. The repair video spends one Repair
 * special.
 */
using UnityEngine;
using UnityEngine.UI;
using WelbeVel;
using WelbeVel.Ads;
using WelbeVel.Analytics;
using WelbeVel.UI;

public class EndlessFinishUI : MissionFinishUI
{
    /// <summary>
    /// This holds the current wave's stats on Complete and the run totals otherwise. It must be set
    /// here before SetEndScreenResult reads it.
    /// </summary>
    private EndlessManager.WaveStats stats;
    public UIButton RepairVideo;
    public GameObject RepairPulse;
    public StatsBar SpecialWeaponShopCurrency;

    void OnEnable()
    {
        // The matching removal in OnDisable keeps the singleton's event from calling a hidden
        // screen.
        Account.Instance.OnChanged += OnAccountChanged;

        if(RewardVideo != null)
        {
            // This is re-enabled on every show because RewardVideoComplete disables it after one
            // use.
            RewardVideo.Interactable = true;
        }

        if(RepairVideo != null)
        {
            RepairVideo.Interactable = true;
            // Added on every enable and removed on disable, so the button holds one repair handler.
            RepairVideo.onClick.AddListener(OnRepairClick);
            // RepairPulse has no null check, so it must be assigned whenever RepairVideo is.
            RepairPulse.SetActive(true);
        }

        if (CurrentEpisodeText != null)
        {
            CurrentEpisodeText.text = EndlessManager.Instance.CurrentWave.ToString();
        }

        switch(FailType)
        {
            case eFailType.Complete:
                stats = EndlessManager.Instance.CurrentWaveStats;
                SpecialWeaponShopCurrency.CashText.text = Account.Instance.SoftCurrency.ToString();
                SpecialWeaponShopCurrency.GoldText.text = Account.Instance.HardCurrency.ToString();
                EndlessManager.Instance.ResetPlayer();
                break;
            case eFailType.Failed:
                stats = EndlessManager.Instance.TotalWaveStats;
                // The repair cost is refreshed only for Failed, and other cases keep the field's
                // previous value.
                _repairCost = GameStats.Instance.DamageCost;
                break;
            default:
                stats = EndlessManager.Instance.TotalWaveStats;
                break;
        }

        _unitsDestroyed = stats.KillRewards;
        // Drops are stored as floats. Mathf.RoundToInt rounds halves to even, so 12.5 gives 12 and
        // 13.5 gives 14.
        _itemDropsMoney = Mathf.RoundToInt(stats.ItemDropsSoft);
        _itemDropsGold = Mathf.RoundToInt(stats.ItemDropsHard);

        CurrentCurrency.CashText.text = Account.Instance.SoftCurrency.ToString();
        CurrentCurrency.GoldText.text = Account.Instance.HardCurrency.ToString();

        SetEndScreenResult();
        // Pausing stops everything that runs on scaled time while the screen is up.
        Time.timeScale = 0f;
        LoadInScenes.Instance.ShowAdvertisement = false;
    }

    void OnDisable()
    {
        Account.Instance.OnChanged -= OnAccountChanged;

        if (RepairVideo != null)
        {
            RepairVideo.onClick.RemoveListener(OnRepairClick);
        }
    }

    protected void OnAccountChanged()
    {
        if (FailType == eFailType.Complete)
        {
            SpecialWeaponShopCurrency.CashText.text = Account.Instance.SoftCurrency.ToString();
            SpecialWeaponShopCurrency.GoldText.text = Account.Instance.HardCurrency.ToString();
        }
        CurrentCurrency.CashText.text = Account.Instance.SoftCurrency.ToString();
        CurrentCurrency.GoldText.text = Account.Instance.HardCurrency.ToString();
    }

    protected override void SetEndScreenResult()
    {
        // This is null on entry, so each branch loads the current ship's data before using
        // RewardMultiplier.
        PlayerShipData playerData = null;

        switch(FailType)
        {
            case eFailType.Complete:
                int totalCurrency = stats.WaveRewardsSoft + stats.KillRewards;
                int totalGoldCurrency = stats.WaveRewardsHard;

                if (playerData == null)
                {
                    playerData = Database.Instance.GetTankData(Account.Instance.CurrentShipIndex);
                }
                // The bonus is the extra part only. For example, 200 × 1.5 − 200 = 100, and the
                // int cast truncates, so 3 × 1.25 − 3 = 0.75 becomes 0.
                softBonus = (int)((totalCurrency * playerData.RewardMultiplier) - totalCurrency);
                hardBonus = (int)((totalGoldCurrency * playerData.RewardMultiplier) - totalGoldCurrency);
                
                // The second argument rises in steps of Speed from bar to bar. The TotalBar shows
                // the base totals without the bonus.
                SetBarStats(MissionRewardBar, 0, totalCurrency, totalGoldCurrency, false);
                SetBarStats(GoldenShipBonus, Speed, softBonus, hardBonus, false);
                SetBarStats(TotalBar, Speed * 2, totalCurrency, totalGoldCurrency, false);
                
                // The labels show the balance from before crediting, and PulseEffect then receives
                // the balance after it.
                CurrentCurrency.CashText.text = SpecialWeaponShopCurrency.CashText.text = Account.Instance.SoftCurrency.ToString();
                CurrentCurrency.GoldText.text = SpecialWeaponShopCurrency.GoldText.text = Account.Instance.HardCurrency.ToString();

                // Only the base totals are added to the account; the bonus appears on its bar but
                // is not credited here.
                Account.Instance.SoftCurrency += totalCurrency;
                Account.Instance.HardCurrency += totalGoldCurrency;

                PulseEffect(CurrentCurrency, Account.Instance.SoftCurrency, Account.Instance.HardCurrency, Speed * 3);
                break;
            // Failed: only displays a breakdown, softTotal = base + bonus + drops - repair, where
            // base already holds the kills. Nothing is credited in this branch.
            case eFailType.Failed:

                // On failure the labels show the unchanged balance.
                CurrentCurrency.CashText.text = Account.Instance.SoftCurrency.ToString();
                CurrentCurrency.GoldText.text = Account.Instance.HardCurrency.ToString();

                totalCurrency = stats.WaveRewardsSoft + stats.KillRewards;
                totalGoldCurrency = stats.WaveRewardsHard;

                if (playerData == null)
                {
                    playerData = Database.Instance.GetTankData(Account.Instance.CurrentShipIndex);
                }
                softBonus = (int)((totalCurrency * playerData.RewardMultiplier) - totalCurrency);
                hardBonus = (int)((totalGoldCurrency * playerData.RewardMultiplier) - totalGoldCurrency);

                SetBarStats(MissionRewardBar, 0, totalCurrency, totalGoldCurrency, false);
                SetBarStats(GoldenShipBonus, Speed, softBonus, hardBonus, false);

                // RepairBar is the only bar passed true, and its value is also the one subtracted
                // in softTotal.
                SetBarStats(UnitsDestroyedBar, Speed * 2, _unitsDestroyed, 0, false);
                SetBarStats(ItemDropsBar, Speed * 3, _itemDropsMoney, _itemDropsGold, false);
                SetBarStats(RepairBar, Speed * 4, _repairCost, 0, true);

                var softTotal = totalCurrency + softBonus + _itemDropsMoney - _repairCost;
                var hardTotal = totalGoldCurrency + hardBonus + _itemDropsGold;
                SetBarStats(TotalBar, Speed * 5, softTotal, hardTotal, false);
                break;
        }

        // This runs after either branch, including a FailType with no case.
        Account.Instance.SaveSpecials();
    }

    /// <summary>
    /// A completed wave credits the base rewards a second time. For 150 soft, the account gains
    /// another 150 and MissionRewardBar shows 300.
    /// </summary>
    protected override void RewardVideoComplete()
    {
        switch (FailType)
        {
            case eFailType.Complete:
                
                CurrentCurrency.CashText.text = SpecialWeaponShopCurrency.CashText.text = Account.Instance.SoftCurrency.ToString();
                CurrentCurrency.GoldText.text = SpecialWeaponShopCurrency.GoldText.text = Account.Instance.HardCurrency.ToString();

                var softTotal = stats.WaveRewardsSoft + stats.KillRewards ;
                var hardTotal = stats.WaveRewardsHard;

                Account.Instance.HardCurrency += hardTotal;
                Account.Instance.SoftCurrency += softTotal;

                SetBarStats(MissionRewardBar, 0.2f, softTotal * 2, hardTotal * 2, false);
                SetBarStats(TotalBar, Speed, softTotal, hardTotal, false);

                PulseEffect(CurrentCurrency, Account.Instance.SoftCurrency, Account.Instance.HardCurrency, Speed * 2);
                // This allows one doubling per showing of the screen.
                RewardVideo.Interactable = false;
                AnalyticsManager.CreateEvent("VideoRewards", "Double Reward after Wave");
                break;
            case eFailType.Failed:
                break;
        }
    }

    protected void OnRepairClick()
    {
        VideoAdHandler.ShowRewardVideo(RepairVideoComplete);
    }

    protected void RepairVideoComplete()
    {
        // One Repair special is consumed. The button and pulse stay off until the next OnEnable.
        EventManager.SpecialUsed(SpecialType.Repair, 1);
        RepairVideo.Interactable = false;
        RepairPulse.SetActive(false);
    }
}
