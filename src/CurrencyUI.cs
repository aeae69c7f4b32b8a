/*
 * Keeps a Text label showing one currency balance from Account, refreshing it on every Account
 * change while the component is enabled. Hard currency shows as a plain integer, and soft currency
 * is formatted by ConvertToMoney.
 */
using UnityEngine;
using UnityEngine.UI;
using WelbeVel;
using WelbeVel.Utility;

public class CurrencyUI : MonoBehaviour
{
    public CurrencyType Currency;
    public Text CurrencyText;

    protected void OnEnable()
    {
        Account.Instance.OnChanged += OnChanged;
        // This runs once on enable, so the label is current without waiting for the next change.
        OnChanged();
    }

    protected void OnDisable()
    {
        Account.Instance.OnChanged -= OnChanged;
    }

    protected void OnChanged()
    {
        if (CurrencyText != null)
        {
            CurrencyText.text = GetCurrency(Currency);
        }
    }

    protected string GetCurrency(CurrencyType currency)
    {
        switch(currency)
        {
            case CurrencyType.HardCurrency:
                return Account.Instance.HardCurrency.ToString();
            case CurrencyType.SoftCurrency:
                return UtilityFunctions.ConvertToMoney(Account.Instance.SoftCurrency);
        }
        // Any other CurrencyType shows "0".
        return "0";
    }
}
