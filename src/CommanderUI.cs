/*
 * Shop card for one commander: Awake fills the card and wires the price and select buttons, and
 * every Account change refreshes the selection marker and lock state, so a purchase or selection
 * updates the card through OnChanged.
 */
using UnityEngine;
using UnityEngine.UI;
using WelbeVel;
using WelbeVel.UI;
using WelbeVel.Utility;

public class CommanderUI : CommanderBase
{
    public Image Selected;
    [Space]
    public UIButton HardCurrencyButton;
    public UIButton SoftCurrencyButton;

    public UIButton SelectButton;

    private void Awake()
    {
        // Runs once; the refresh in OnEnable comes after Awake and replaces the avatar with the
        // lock-dependent one.
        SetCommanderUI(CommanderData);
        if (HardCurrencyButton != null)
        {
            HardCurrencyButton.Text.text = CommanderData.HardCurrency.ToString();
            HardCurrencyButton.onClick.AddListener(() => PurchaseCommander(CurrencyType.HardCurrency));
        }
        if (SoftCurrencyButton != null)
        {
            SoftCurrencyButton.Text.text = UtilityFunctions.ConvertToMoney(CommanderData.SoftCurrency);
            SoftCurrencyButton.onClick.AddListener(() => PurchaseCommander(CurrencyType.SoftCurrency));
        }

        if (SelectButton != null)
        {
            SelectButton.onClick.AddListener(OnSelect);
        }
    }

    protected void OnEnable()
    {
        Singleton<Account>.Instance.OnChanged += OnAccountChanged;
        // Called at once so the card matches the account before any change event arrives.
        OnAccountChanged();
    }
    protected void OnDisable()
    {
        Singleton<Account>.Instance.OnChanged -= OnAccountChanged;
    }

    protected void OnAccountChanged()
    {
        if (Selected != null)
            Selected.gameObject.SetActive(Singleton<Account>.Instance.CurrentCommandorIndex == index);

        // Commanders not flagged Locked count as owned; locked ones are owned only if the account
        // holds their index.
        if (CommanderData.Locked)
        {
            UnLocked(Singleton<Account>.Instance.ContainsCommandor(index), CommanderData);
        }
        else
        {
            UnLocked(true, CommanderData);
        }
    }

    protected override void UnLocked(bool value, CommanderDataObject commanderData)
    {
        base.UnLocked(value, commanderData);
        if (SelectButton != null)
            SelectButton.Interactable = value;
        if (HardCurrencyButton != null)
            HardCurrencyButton.gameObject.SetActive(!value && CommanderData.HardCurrency != 0);
        if (SoftCurrencyButton != null)
            SoftCurrencyButton.gameObject.SetActive(!value && CommanderData.SoftCurrency != 0);
    }

    protected void OnSelect()
    {
        Singleton<Account>.Instance.CurrentCommandorIndex = index;
    }

    protected void PurchaseCommander(CurrencyType currencyType)
    {
        // Charges the price for the chosen currency and unlocks only when PurchaseItem reports
        // success.
        if (Singleton<Account>.Instance.PurchaseItem(currencyType == CurrencyType.SoftCurrency ? CommanderData.SoftCurrency : CommanderData.HardCurrency, currencyType))
            Singleton<Account>.Instance.UnlockCommandor(index);
    }
}
