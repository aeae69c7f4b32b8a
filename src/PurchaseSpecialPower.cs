/*
 * A button that buys PowerUpAmount charges of one special power for Price in currencyType. The
 * price label is filled once, in Awake.
 */
using UnityEngine;
using WelbeVel.UI;
using WelbeVel;
using UnityEngine.UI;
using WelbeVel.Utility;

[RequireComponent(typeof(UIButton))]
public class PurchaseSpecialPower : MonoBehaviour
{
    public SpecialType SpecialType;
    public int Price;
    public int PowerUpAmount = 1;
    public CurrencyType currencyType = CurrencyType.SoftCurrency;
    public Text PriceText;

    protected UIButton UIButton;

    protected void Awake()
    {
        UIButton = GetComponent<UIButton>();
        UIButton.onClick.AddListener(OnClick);

        if (PriceText != null)
            PriceText.text = UtilityFunctions.ConvertToMoney(Price);
    }



    protected void OnClick()
    {
        // Only a successful purchase adds the charges; AccountChanged runs before Save so that
        // OnChanged listeners refresh their counts.
        if (Account.Instance.PurchaseItem(Price, currencyType))
        {
            Account.Instance.SpecialPowerAmounts[SpecialType] += PowerUpAmount;
            Account.Instance.AccountChanged();
            Account.Instance.Save();
        }
    }
}
