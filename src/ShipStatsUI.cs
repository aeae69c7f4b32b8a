/*
 * Shows one upgrade slot's stat for the garage's current ship as animated fill bars and a 0–100
 * number. Awake zeroes the bars and hooks the garage's item-change event. OnItemChanged moves the
 * stats-changed subscription to the newly selected ship and calls UpdateSlider, which fills the
 * current bar and level label and then calls SetCaptainSlider. SetCaptainSlider adds the active
 * commander's bonus to both the Captain fill and the number. It reads _currentStats, which only
 * UpdateSlider assigns, so it depends on UpdateSlider having run first. SetUpgradeLevel is called
 * from outside to preview a level on the upgrade bar.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.Garage;
using WelbeVel.UI;

public class ShipStatsUI : MonoBehaviour
{
	public Text Level;
	public Text BarValue;
	public Image Captain;
	public Image LevelSliderCurrent;
	public Image LevelSliderUpgrade;
	public UpgradeSlotType SlotType;
	public Ease Ease;
	public GarageMenu GarageMenu;
	public UIButton Button;

	[MenuName, Space]
	public string UpgradeMenu;

	/// <summary>
	/// Seconds for the current and Captain fills; the upgrade bar uses a fixed 0.7 s with a 0.2 s
	/// delay instead.
	/// </summary>
	public float FillDuration = 0.5f;

	/// <summary>
	/// Stats of the current ship, cached by UpdateSlider and read by OnClick and SetCaptainSlider.
	/// </summary>
	protected ShipStats _currentStats;

	/// <summary>
	/// Kept so that a new fill request kills the running tween, leaving only one tween writing
	/// fillAmount.
	/// </summary>
	protected Tweener _currentBarTween;
	protected Tweener _upgradeBarTween;

	/// <summary>
	/// Ship whose OnShipStatsChanged currently has UpdateSlider attached, so the handler can be
	/// removed when the selection changes.
	/// </summary>
	protected GaragePlayer _oldgaragePlayer;

	public void Awake()
	{
		if (LevelSliderCurrent != null)
		{
			LevelSliderCurrent.fillAmount = 0;
		}

		if (LevelSliderUpgrade != null)
		{
			LevelSliderUpgrade.fillAmount = 0;
		}

		if (GarageMenu != null)
		{
			GarageMenu.OnItemChanged += OnItemChanged;
		}

		if (Button != null)
		{
			Button.onClick.AddListener(OnClick);
		}
	}

	protected void OnClick()
	{
		// Does nothing until a ship has been shown, and never opens the upgrade menu for a locked
		// ship.
		if (_currentStats != null && _currentStats.Unlocked)
		{
			MenuManager.Instance.OpenMenu(UpgradeMenu, false, true);
		}
	}

	protected void OnEnable()
	{
		Account.Instance.OnChanged += OnAccountChanged;
		// Takes the current item when the garage raised it before this was woken.
		if (_currentStats == null && GarageMenu.CurrentItem != null)
		{
			OnItemChanged();
		}
		// Refreshes the commander part, since the commander may have changed while this was
		// disabled.
		OnAccountChanged();
	}

	protected void OnDisable()
	{
		Account.Instance.OnChanged -= OnAccountChanged;
	}

	public void OnAccountChanged()
	{
		SetCaptainSlider();
	}

	public void SetCurrentLevelSlider(float value)
	{
		if (_currentBarTween != null)
		{
			_currentBarTween.Kill();
		}

		_currentBarTween = LevelSliderCurrent.DOFillAmount(value, FillDuration).SetEase(Ease);
	}

	public void SetCurrentLevelText(float value)
	{
		float commanderLevel = GetcommanderLevel();

		// value is a 0..1 fraction and commanderLevel is already in points; e.g. 0.42 and 10 give
		// round(42 + 10) = 52, and the clamp keeps the text within 0..100.
		float level = Mathf.Clamp(Mathf.Round(value * 100f + commanderLevel), 0, 100);

		if (BarValue != null)
		{
			BarValue.text = level.ToString();
		}
	}

	public void SetUpgradeLevel(float max, float min, int upgradeLevel)
	{
		// Called with (0, 0, 0), this gives Lerp(0, 0, 0) = 0 and empties the preview bar.
		float value = GetUpgradeLevel(max, min, upgradeLevel);

		if (_upgradeBarTween != null)
		{
			_upgradeBarTween.Kill();
		}

		_upgradeBarTween = LevelSliderUpgrade.DOFillAmount(value, 0.7f).SetDelay(0.2f).SetEase(Ease);
	}

	public void OnItemChanged()
	{
		// Subscribes only when the selection really changed, so repeated events for the same ship
		// don't attach UpdateSlider twice.
		if (_oldgaragePlayer != GarageMenu.CurrentItem)
		{
			GarageMenu.CurrentItem.OnShipStatsChanged += UpdateSlider;
			if (_oldgaragePlayer != null)
			{
				_oldgaragePlayer.OnShipStatsChanged -= UpdateSlider;
			}
		}

		UpdateSlider();

		_oldgaragePlayer = GarageMenu.CurrentItem;
	}

	protected void UpdateSlider()
	{
		PlayerShipData shipData = GarageMenu.CurrentItem.PlayerShipData;
		_currentStats = GarageMenu.CurrentItem.ShipStats;

		// The slot's true level acts as max and its false level as min, interpolated by the ship's
		// upgrade level.
		float value = GetUpgradeLevel(shipData.GetUpgradeLevel(SlotType, true), shipData.GetUpgradeLevel(SlotType, false), _currentStats.GetUpgrade(SlotType).Level);

		SetCurrentLevelSlider(value);

		if (Level != null)
		{
			// Rich-text label: "LVL" on one line, then the level number at size 30.
			Level.text = "LVL\n<Size=30>" + _currentStats.GetUpgrade(SlotType).Level + "</size>";
		}

		SetCaptainSlider();
	}

	protected float GetUpgradeLevel(float max, float min, float upgradeLevel)
	{
		// Five upgrade steps span min to max; e.g. min 0.2, max 0.8 and level 3 give 0.2 + 0.6 ×
		// 0.6 = 0.56. Mathf.Lerp clamps t, so levels above 5 stay at max.
		return Mathf.Lerp(min, max, upgradeLevel / 5.0f);
	}

	protected void SetCaptainSlider()
	{
		if (GarageMenu.CurrentItem != null)
		{
			PlayerShipData shipData = GarageMenu.CurrentItem.PlayerShipData;
			if (shipData != null)
			{
				float value = GetUpgradeLevel(shipData.GetUpgradeLevel(SlotType, true), shipData.GetUpgradeLevel(SlotType, false), _currentStats.GetUpgrade(SlotType).Level);

				float commanderLevel = GetcommanderLevel();

				SetCurrentLevelText(value);

				if (Captain != null)
				{
					// Commander points are divided by 100 to match the 0..1 fill; e.g. 0.56 +
					// 10/100 = 0.66.
					Captain.DOFillAmount(value + commanderLevel / 100.0f, FillDuration).SetEase(Ease);
				}
			}
		}
	}

	protected float GetcommanderLevel()
	{
		PlayerShipData shipData = GarageMenu.CurrentItem.PlayerShipData;

		if (shipData != null)
		{
			CommanderDataObject commander = Database.Instance.Commanders[Account.Instance.CurrentCommandorIndex];
			if (commander != null)
			{
				// Scaled by 5 into the same points as value × 100 in SetCurrentLevelText. Returns
				// 0 when the ship has no data or the indexed commander entry is null.
				return commander.GetCommanderValue(SlotType) * 5;
			}
		}

		return 0;
	}
}
