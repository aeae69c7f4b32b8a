/*
 * One upgrade-slot row in the garage: level pips, the price of the next level, and a buy button.
 * OnItemChanged is the single refresh path, called from Start, OnEnable, garage item changes,
 * toggle selection and after a purchase. While this row's toggle is selected, it previews level +
 * 1 on ShipStatsUI and asks the current ship to CreateNewSet at that level. When the toggle is
 * deselected or the row disabled, it rebuilds the set at the saved level and clears the preview
 * bar. _wasSelected makes that undo happen once per preview.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.Garage;
using WelbeVel.UI;

public class UpgradeItemUI : MonoBehaviour
{
	[Header("Upgrade UI")]
	public Image[] UpgradeBarImages;
	public Text[] UpgradeText;

	public Color LockedColor;
	public Color UnlockedColor;

	[Header("Button")]
	public UIButton UpradeButton;
	public GameObject GoldIcon;
	public GameObject MoneyIcon;

	[Header("Settings")]
	public UpgradeSlotType SlotType;

	public GarageMenu GarageMenu;

	[Header("ToggleGroup Settings")]
	protected UpgradeSlotInfo _currentSlotInfo;

	public UIToggleGroup UIToggleGroup;
	/// <summary>
	/// This row's position in UIToggleGroup, compared with SelectedIndex to tell whether it is
	/// selected.
	/// </summary>
	public int ToggleGroupIndex;

	/// <summary>
	/// True while a next-level preview is applied to the ship and ShipStatsUI.
	/// </summary>
	protected bool _wasSelected;

	[Space]
	public ShipStatsUI ShipStatsUI;

	protected void Awake()
	{
		if (UpradeButton != null)
		{
			UpradeButton.onClick.AddListener(OnClick);
		}
	}

	protected void Start()
	{
		if (GarageMenu != null)
		{
			OnItemChanged();
		}
	}

	protected void OnEnable()
	{
		if (GarageMenu != null)
		{
			GarageMenu.OnItemChanged += OnItemChanged;
		}

		if (UIToggleGroup != null)
		{
			UIToggleGroup.OnSelected += OnToggleSelected;
		}

		OnItemChanged();
	}

	protected void OnDisable()
	{
		if (GarageMenu != null)
		{
			GarageMenu.OnItemChanged -= OnItemChanged;
		}

		if (UIToggleGroup != null)
		{
			UIToggleGroup.OnSelected -= OnToggleSelected;
		}

		if (_wasSelected && _currentSlotInfo != null)
		{
			// Undoes an active preview when the row is disabled.
			GarageMenu.CurrentItem.CreateNewSet(SlotType, _currentSlotInfo.Level, false);
			ShipStatsUI.SetUpgradeLevel(0, 0, 0);
			_wasSelected = false;
		}
	}

	protected void OnDestroy()
	{
		if (GarageMenu != null)
		{
			GarageMenu.OnItemChanged -= OnItemChanged;
		}
	}

	private void OnToggleSelected(int index)
	{
		OnItemChanged();
	}

	protected void OnItemChanged()
	{
		if (GarageMenu == null)
		{
			return;
		}

		if (GarageMenu.CurrentItem == null)
		{
			return;
		}

		_currentSlotInfo = GarageMenu.CurrentItem.ShipStats.Upgrades.Find(x => x.SlotType == SlotType);
		// Pips show the next-level marker only when this row is the selected toggle.
		SetUILevel(_currentSlotInfo.Level, UIToggleGroup.SelectedIndex == ToggleGroupIndex);

		PlayerShipData shipData = GarageMenu.CurrentItem.PlayerShipData;
		PlayerShipData.UpgradeInfo info = System.Array.Find(shipData.UpgradeItems, x => x.UpgradeSlot == SlotType);

		if (info != null)
		{
			// Price and icons are updated only when the ship data defines this slot.
			SetButtonInfomation(info, _currentSlotInfo.Level);
		}

		// The preview level is clamped to 5, so a full slot previews its own level.
		if (UIToggleGroup.SelectedIndex == ToggleGroupIndex)
		{
			// Prev upgraded
			ShipStatsUI.SetUpgradeLevel(shipData.GetUpgradeLevel(SlotType, true), shipData.GetUpgradeLevel(SlotType, false), Mathf.Clamp(_currentSlotInfo.Level + 1, 0, 5));

			// CreateNewSet is deferred through a tween that ignores time scale, so it still fires
			// while paused. It reads _currentSlotInfo when it runs, not when scheduled.
			DOVirtual.DelayedCall(0.001f, () =>
			{
				GarageMenu.CurrentItem.CreateNewSet(SlotType, _currentSlotInfo.Level + 1, true);
			}, true);

			_wasSelected = true;
		}
		else if (_wasSelected)
		{
			GarageMenu.CurrentItem.CreateNewSet(SlotType, _currentSlotInfo.Level, false);
			ShipStatsUI.SetUpgradeLevel(0, 0, 0);
			_wasSelected = false;
		}
	}

	protected void OnClick()
	{
		PlayerShipData.UpgradeCurrency currency = GetUpgradeInfo();

		if (currency == null)
		{
			return;
		}

		// Level, save and refresh change only when PurchaseItem reports success.
		if (Account.Instance.PurchaseItem(currency.Currency, currency.CurrencyType))
		{
			_currentSlotInfo.Level++;
			GarageMenu.CurrentItem.Save();
			OnItemChanged();
		}
	}

	protected PlayerShipData.UpgradeCurrency GetUpgradeInfo()
	{
		UpgradeSlotInfo info = GarageMenu.CurrentItem.ShipStats.Upgrades.Find(x => x.SlotType == SlotType);
		PlayerShipData.UpgradeInfo upgradeInfo = System.Array.Find(GarageMenu.CurrentItem.PlayerShipData.UpgradeItems, x => x.UpgradeSlot == SlotType);
		// The price index works out to the level up to rounding; e.g. 5 prices and level 2 give
		// 2/4 × 4 = 2. The clamp makes levels past the table use the last price.
		int cost = Mathf.RoundToInt(info.Level / ((float)upgradeInfo.UpgradeCurrencys.Length - 1.0f) * (upgradeInfo.UpgradeCurrencys.Length - 1));

		cost = Mathf.Clamp(cost, 0, upgradeInfo.UpgradeCurrencys.Length - 1);

		// An empty price table returns null, and OnClick then does nothing.
		if (upgradeInfo.UpgradeCurrencys.Length == 0)
		{
			return null;
		}

		return upgradeInfo.UpgradeCurrencys[cost];
	}

	protected void SetButtonInfomation(PlayerShipData.UpgradeInfo upgradeInfo, int level)
	{
		// Level 5 counts as full: localized full label, and both currency icons hidden.
		if (level == 5)
		{
			if (UpradeButton != null)
			{
				UpradeButton.Text.text = I2.Loc.ScriptLocalization.Get("Upgrade Menu/Full Label");
			}

			if (GoldIcon != null)
			{
				GoldIcon.SetActive(false);
			}

			if (MoneyIcon != null)
			{
				MoneyIcon.SetActive(false);
			}
		}
		else
		{
			int cost = Mathf.RoundToInt(level / ((float)upgradeInfo.UpgradeCurrencys.Length - 1.0f) * (upgradeInfo.UpgradeCurrencys.Length - 1));

			cost = Mathf.Clamp(cost, 0, upgradeInfo.UpgradeCurrencys.Length - 1);

			if (upgradeInfo.UpgradeCurrencys.Length != 0)
			{
				PlayerShipData.UpgradeCurrency info = upgradeInfo.UpgradeCurrencys[cost];
				if (UpradeButton != null)
				{
					UpradeButton.Text.text = info.Currency.ToString();
				}

				if (GoldIcon != null)
				{
					// Gold icon marks hard currency, and the money icon marks soft currency.
					GoldIcon.SetActive(info.CurrencyType == CurrencyType.HardCurrency);
				}

				if (MoneyIcon != null)
				{
					MoneyIcon.SetActive(info.CurrencyType == CurrencyType.SoftCurrency);
				}
			}
		}
	}

	public void SetUILevel(int level, bool active)
	{
		for (int i = 0; i < UpgradeBarImages.Length; i++)
		{
			if (active)
			{
				// When active, pips 0..level show, and the pip at index level is the next one, in
				// LockedColor. E.g. level 2 shows pips 0–2 with pip 2 locked. When inactive, only
				// pips below level show.
				UpgradeBarImages[i].gameObject.SetActive(i <= level);
				UpgradeBarImages[i].color = (i == level ? LockedColor : UnlockedColor);
			}
			else
			{
				UpgradeBarImages[i].gameObject.SetActive(i < level);
				UpgradeBarImages[i].color = UnlockedColor;
			}
		}

		for (int i = 0; i < UpgradeText.Length; i++)
		{
			if (active)
			{
				// Only the text at the next level's index is visible, and only while active.
				UpgradeText[i].gameObject.SetActive((i == level));
			}
			else
			{
				UpgradeText[i].gameObject.SetActive(false);
			}
		}

		if (UpradeButton != null)
		{
			// Buying stops once the level equals the pip count.
			UpradeButton.Interactable = level != UpgradeBarImages.Length;
		}
	}
}
