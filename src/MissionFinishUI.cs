/*
 * Computes the end-of-mission currency breakdown, credits it to Account and animates it as
 * counting numbers. ShowMissionFinishScreen reads the difficulty and GameStats totals and calls
 * SetEndScreenResult to fill the bars and add the totals. It then sets Time.timeScale to 0, and
 * each tween uses SetUpdate(true) so it still plays while time is stopped. SetBarStats and
 * PulseEffect add their count and punch tweens to _tweenPool so that KillAllTweens can stop them.
 * After the ad, the reward video button leads to RewardVideoComplete, which grants extra gold
 * after a failure or a second copy of the mission reward after a win.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using WelbeVel.Ads;
using WelbeVel.Analytics;
using I2.Loc;
using WelbeVel.UI;

public class MissionFinishUI : MonoBehaviour 
{
	[System.Serializable]
	public class StatsBar
	{
		public Text CashText;
		public Transform CashObject;
		public Text GoldText;
		public Transform GoldObject;
		public CanvasGroup CanvasGroup;
		
		/// <summary>
		/// Each tween step writes its value back here, so the next tween on the same bar starts
		/// counting from where the last one stopped.
		/// </summary>
		[HideInInspector]
		public float CurrentCashCount;
		[HideInInspector]
		public float CurrentGoldCount;
	}
	
	[System.Serializable]
	public class DifficultyInfo
	{
		public string Difficulty;
		public string LocalisedID;
		public Color Color;
	}
	
	public enum eFailType
	{
		Failed,
		Complete
	}

	[Space]
	public eFailType FailType;
	public DifficultyInfo[] Difficultys;
	
	public Text DifficultyText;
	public Text CurrentEpisodeText;
	public Text CurrentMissionText;
	
	[Space]
	public StatsBar MissionRewardBar;
	public StatsBar GoldenShipBonus;
	public StatsBar UnitsDestroyedBar;
	public StatsBar ItemDropsBar;
	public StatsBar RepairBar;
	public StatsBar TotalBar;
	
	[Space]
	public UIButton RewardVideo;
	public StatsBar CurrentCurrency;
	
	protected Mission.MissionReward _missionReward;
	protected Mission.MissionData _missionData;
	protected int softBonus;
	protected int hardBonus;

	public float Speed = 1;
	public int GoldReward = 2;

	/// <summary>
	/// These defaults are replaced by GameStats values in ShowMissionFinishScreen before any of
	/// them is shown.
	/// </summary>
	protected int _unitsDestroyed = 500;
	protected int _itemDropsMoney = 100;
	protected int _itemDropsGold = 14;
	protected int _repairCost = 500;

	protected List<Tween> _tweenPool = new List<Tween>();

	protected void Awake()
	{
		if(RewardVideo != null)
			RewardVideo.onClick.AddListener(OnClick);
	}
	
	public void ShowMissionFinishScreen(Mission.MissionData missionData)
	{
		if(RewardVideo != null)
			RewardVideo.Interactable = true;
		
		_missionData = missionData;
		
		if (CurrentEpisodeText != null)
		{
			CurrentEpisodeText.text = LoadInScenes.Instance.CurrentCampaign.ToString();
		}
		
		if (CurrentMissionText != null)
		{
			CurrentMissionText.text = LoadInScenes.Instance.CurrentMission.ToString();
		}
		
		// Difficultys is indexed by this value, so it needs one entry per difficulty level; with
		// no LoadInScenes instance, index 0 is used.
		int difficulty = LoadInScenes.Instance != null ? LoadInScenes.Instance.Difficulty : 0;
		DifficultyText.text = !string.IsNullOrEmpty(Difficultys[difficulty].LocalisedID) ? ScriptLocalization.Get(Difficultys[difficulty].LocalisedID) : Difficultys[difficulty].Difficulty;
		DifficultyText.color = Difficultys[difficulty].Color;
		
		_unitsDestroyed = GameStats.Instance.UnitsDestroyed;
		_itemDropsMoney = Mathf.RoundToInt(GameStats.Instance.TotalPickedUpCash);
		_itemDropsGold = Mathf.RoundToInt(GameStats.Instance.TotalPickedUpGold);
		_repairCost = GameStats.Instance.DamageCost;

		SetEndScreenResult();

		// Time stops only after the tweens are created, and they keep running because of
		// SetUpdate(true).
		Time.timeScale = 0;
	}
	
	protected virtual void SetEndScreenResult()
	{
		int difficulty = LoadInScenes.Instance != null ? LoadInScenes.Instance.Difficulty : 0;
		switch(FailType)
		{
		case eFailType.Complete:
			
			_missionReward = _missionData.GetDifficultyReward(difficulty);
			
			int softRewardValue = _missionReward.SoftCurrencyReward;
			int hardRewardValue = _missionReward.HardCurrencyReward;

			// Replaying a level completed earlier halves cash with integer division, so 301
			// becomes 150, and gives no gold.
			if(LevelManager.IsLevelCompleted() && !LevelManager.Instance.DidJustComplete())
			{
				softRewardValue /= 2;
				hardRewardValue = 0;
			}
		
			CurrentCurrency.CashText.text = Account.Instance.SoftCurrency.ToString();
			CurrentCurrency.GoldText.text = Account.Instance.HardCurrency.ToString();

			PlayerShipData shipData = Database.Instance.GetTankData(Account.Instance.CurrentShipIndex);
			// The bonus is only the extra part of the multiplied reward, truncated toward zero:
			// 200 with multiplier 1.5 gives 300 - 200 = 100, and multiplier 1 gives 0.
			softBonus = (int)((softRewardValue * shipData.RewardMultiplier) - softRewardValue);
			hardBonus = (int)((hardRewardValue * shipData.RewardMultiplier) - hardRewardValue);
			
			// Delays step by Speed, which is also the length of each count tween, so with Speed 1
			// the bars count one after another starting at 0, 1, 2, 3, 4 and 5 seconds.
			SetBarStats(MissionRewardBar, 0, softRewardValue, hardRewardValue); 
			SetBarStats(GoldenShipBonus, Speed, softBonus, hardBonus);
			SetBarStats(UnitsDestroyedBar, Speed * 2, _unitsDestroyed);
			SetBarStats(ItemDropsBar, Speed * 3, _itemDropsMoney, _itemDropsGold);
			SetBarStats(RepairBar, Speed * 4, _repairCost, 0, true);
			
			// Repair is subtracted and everything else added: reward 100, bonus 50, drops 30,
			// repair 40 and units 20 give 160.
			int totalCash = softRewardValue + softBonus + _itemDropsMoney - _repairCost + _unitsDestroyed;
			int totalGold = hardRewardValue + hardBonus + _itemDropsGold;
			
			SetBarStats(TotalBar, Speed * 5, totalCash, totalGold);
			
			// The old balances are stored before the totals are added, so PulseEffect can show the
			// old value and detect a change.
			CurrentCurrency.CurrentCashCount = Account.Instance.SoftCurrency;
			CurrentCurrency.CurrentGoldCount = Account.Instance.HardCurrency;
			Account.Instance.HardCurrency += totalGold;
			Account.Instance.SoftCurrency += totalCash;
			
			PulseEffect(CurrentCurrency, Account.Instance.SoftCurrency, Account.Instance.HardCurrency, Speed * 5);
			break;
		case eFailType.Failed:
			SetBarStats(UnitsDestroyedBar, 0, _unitsDestroyed);
			SetBarStats(ItemDropsBar, Speed, _itemDropsMoney, _itemDropsGold);
			SetBarStats(RepairBar, Speed * 2, _repairCost, 0, true);
			
			int totalCashF = _itemDropsMoney - _repairCost + _unitsDestroyed;
			int totalGoldF = _itemDropsGold;
			
			SetBarStats(TotalBar, Speed * 3, totalCashF, totalGoldF);
			
			CurrentCurrency.CurrentCashCount = Account.Instance.SoftCurrency;
			CurrentCurrency.CurrentGoldCount = Account.Instance.HardCurrency;
			
			CurrentCurrency.CashText.text = Account.Instance.SoftCurrency.ToString();
			CurrentCurrency.GoldText.text = Account.Instance.HardCurrency.ToString();

			Account.Instance.HardCurrency += totalGoldF;
			Account.Instance.SoftCurrency += totalCashF;

			PulseEffect(CurrentCurrency, Account.Instance.SoftCurrency, Account.Instance.HardCurrency, Speed * 4);
			break;
		}

		// Called after either branch has changed the balances.
		Account.Instance.SaveSpecials();
	}
	
	protected void SetBarStats(StatsBar statsBar, float delay, float cash = 0, float gold = 0, bool invert = false, bool fade = true)
	{
		Tween sequence;
		if(statsBar.CashText != null)
		{
			sequence = DOVirtual.Float(statsBar.CurrentCashCount, cash, Speed, (a) => 
			{
				statsBar.CurrentCashCount = a;
				// Inverted bars such as repair show "- " with the positive amount, while gold
				// always shows "+ ".
				statsBar.CashText.text = (invert ? "- " : "+ ") + Mathf.Round(a);
			});
			_tweenPool.Add(sequence);
			sequence.SetUpdate (true).SetDelay (delay);
		}
		
		if(statsBar.GoldText != null)
		{
			sequence = DOVirtual.Float(statsBar.CurrentGoldCount, gold, Speed, (a) => 
			{
				statsBar.CurrentGoldCount = a;
				statsBar.GoldText.text = "+ " + Mathf.Round(a);
			});
			sequence.SetUpdate (true).SetDelay (delay);
			_tweenPool.Add(sequence);
		}

		if(statsBar.CanvasGroup != null && fade)
		{
			// Alpha drops to 0 at once and fades in over 0.5 seconds after the same delay; these
			// fade tweens are not added to _tweenPool.
			statsBar.CanvasGroup.alpha = 0;
			statsBar.CanvasGroup.DOFade (1, 0.5f).SetDelay (delay).SetUpdate(true);
		}
	}
	
	protected void PulseEffect(StatsBar CurrentCurrency, int newCashCurrency, int newGoldCurrency, float delay)
	{
		Tween sequence = null;
		
		// A punch runs only when the object is set and the new balance differs from the stored old
		// one; the text shows the old value until the punch starts, then switches to the new one.
		if(CurrentCurrency.CashObject != null && newCashCurrency != CurrentCurrency.CurrentCashCount)
		{
			if(CurrentCurrency.CashText != null)
			{
				CurrentCurrency.CashText.text = CurrentCurrency.CurrentCashCount.ToString();
			}
			
			sequence = CurrentCurrency.CashObject.DOPunchScale(new Vector3(0.4f, 0.4f, 0.4f), 0.6f, 5).SetUpdate (true).SetDelay (delay).OnStart(()=> 
			{
				if(CurrentCurrency.CashText != null)
				{
					CurrentCurrency.CashText.text = newCashCurrency.ToString();
				}
			});
			_tweenPool.Add(sequence);
		}
		
		if(CurrentCurrency.GoldObject != null && newGoldCurrency != CurrentCurrency.CurrentGoldCount)
		{
			if(CurrentCurrency.GoldText != null)
			{
				CurrentCurrency.GoldText.text = CurrentCurrency.CurrentGoldCount.ToString();
			}

			sequence = CurrentCurrency.GoldObject.DOPunchScale(new Vector3(0.4f, 0.4f, 0.4f), 0.6f, 5).SetUpdate (true).SetDelay (delay).OnStart(()=> 
			{
				if(CurrentCurrency.GoldText != null)
				{
					CurrentCurrency.GoldText.text = newGoldCurrency.ToString();
				}
			});
			_tweenPool.Add(sequence);
		}
	}

	protected void OnClick()
	{
		VideoAdHandler.ShowRewardVideo(RewardVideoComplete);
	}

	public void KillAllTweens()
	{
		foreach (var tween in _tweenPool) 
		{
			if(tween != null)
				tween.Kill(false);
		}

		_tweenPool.Clear();
	}

	protected virtual void RewardVideoComplete()
	{
		switch(FailType)
		{
			case eFailType.Failed:
				// GoldReward (2 by default) is added and pulsed against the old gold count stored
				// when the screen opened.
				Account.Instance.HardCurrency += GoldReward;
				
				PulseEffect(CurrentCurrency, Account.Instance.SoftCurrency, Account.Instance.HardCurrency, 0.2f);
				AnalyticsManager.CreateEvent("VideoRewards", "2 Gold after Loss");
				break;
			case eFailType.Complete:

				// Balances are stored first so the pulse compares against the value before this
				// second payment.
				CurrentCurrency.CurrentCashCount = Account.Instance.SoftCurrency;
				CurrentCurrency.CurrentGoldCount = Account.Instance.HardCurrency;
				
				int softReward = _missionReward.SoftCurrencyReward;
				int hardReward = _missionReward.HardCurrencyReward;
				if(LevelManager.IsLevelCompleted() && !LevelManager.Instance.DidJustComplete())
				{
					softReward /= 2;
					hardReward = 0;
				}

				// The same, possibly halved, reward is added once more, and the reward bar counts
				// from its shown value to double; for example the bar goes from 100 to 200 while
				// the account gains another 100.
				Account.Instance.HardCurrency += hardReward;
				Account.Instance.SoftCurrency += softReward;

				SetBarStats(MissionRewardBar, 0.2f, softReward * 2, hardReward * 2); 
				
				// The bonus is not doubled: with reward 100 and the earlier example values, the
				// total becomes 200 + 50 + 30 - 40 + 20 = 260.
				int newCash = softReward * 2 + softBonus + _itemDropsMoney - _repairCost + _unitsDestroyed;
				int newGold = hardReward * 2 + hardBonus + _itemDropsGold;
				
				SetBarStats(TotalBar, Speed, newCash, newGold);
				
				PulseEffect(CurrentCurrency, Account.Instance.SoftCurrency, Account.Instance.HardCurrency, Speed * 2);
				
				// Disabling the button allows only one doubling per screen;
				// ShowMissionFinishScreen makes it interactable again.
				RewardVideo.Interactable = false;
				AnalyticsManager.CreateEvent("VideoRewards", "Double Reward after Win");
				break;
		}
	}
}
