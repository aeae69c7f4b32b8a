/*
 * Shows the stored count of one special power in a text label, using EmptyColor when the count is
 * zero or the type is missing. It follows Account.OnChanged while enabled and redraws at once on
 * enable, so the label doesn't wait for the next account change.
 */
using UnityEngine;
using UnityEngine.UI;
using WelbeVel;

public class SpecialPowerNotification : MonoBehaviour
{
    public Text NotificationText;
    public SpecialType SpecialType;
    public Color NormalColor = Color.white;
    public Color EmptyColor = Color.red;

    private void OnEnable()
    {
        Account.Instance.OnChanged += OnChanged;
        OnChanged();
    }

    private void OnDisable()
    {
        Account.Instance.OnChanged -= OnChanged;
    }
    private void OnChanged()
    {
        if (NotificationText != null)
        {
            if (Account.Instance.SpecialPowerAmounts.ContainsKey(SpecialType))
            {
                int amount = Account.Instance.SpecialPowerAmounts[SpecialType];
                NotificationText.text = amount.ToString();
                NotificationText.color = amount > 0 ? NormalColor : EmptyColor;
            }
            else
            {
                NotificationText.text = "0";
                NotificationText.color = EmptyColor;
            }
        }
    }
}
