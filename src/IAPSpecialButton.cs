/*
 * Special-offer button that follows the garage's selected ship. It shows that ship's product and a
 * rewards or custom message label, and hides itself once the product is bought.
 */
using UnityEngine;
using UnityEngine.UI;

using WelbeVel.IAP.SpecialOffers.UI;
using WelbeVel.Garage;

public class IAPSpecialButton : IAPButtonSpecialOffer
{
    public GarageMenu GarageMenu;

    public GameObject RewardModifierObject;
    public Text RewardModifier;

    protected override void OnEnable()
    {
        base.OnEnable();

        if (GarageMenu != null)
        {
            // Removed first, as the subscription is kept while the button is hidden.
            GarageMenu.OnItemChanged -= OnItemChanged;
            GarageMenu.OnItemChanged += OnItemChanged;

            OnItemChanged();
        }
    }

    // Kept while the button is hidden for a bought ship, so it shows again for an unbought one.
    protected virtual void OnDestroy()
    {
        if (GarageMenu != null)
        {
            GarageMenu.OnItemChanged -= OnItemChanged;
        }
    }

    /// <summary>
    /// Does nothing when no ship is selected, so the previous product and label stay in place.
    /// </summary>
    protected void OnItemChanged()
    {
        if (GarageMenu.CurrentItem != null)
        {
            SetProduct(GarageMenu.CurrentItem.PlayerShipData.IAPId);

            if(GarageMenu.CurrentItem.PlayerShipData.RewardMultiplier > 1)
            {
                RewardModifierObject.SetActive(true);

                // A multiplier of 1.5 gives (1.5 - 1) * 100 = 50, shown as "+50% REWARDS".
                var red = (GarageMenu.CurrentItem.PlayerShipData.RewardMultiplier - 1) * 100;

                RewardModifier.text = "+" + red + "% REWARDS";
            }
            else
            {
                RewardModifierObject.SetActive(false);
            }
            // Checked after the multiplier, so a special message replaces the rewards text and
            // shows the label even when the multiplier is 1 or less.
            if (GarageMenu.CurrentItem.PlayerShipData.SpecialBuyMessage)
            {
                RewardModifierObject.SetActive(true);
                RewardModifier.text = GarageMenu.CurrentItem.PlayerShipData.SpecialMessage;
            }
                gameObject.SetActive(!IAPProduct.IsPurchased);
        }
    }

    /// <summary>
    /// Prefixes the time with the localized caption at size 14 and colours the time red, using
    /// rich-text tags.
    /// </summary>
    protected override void SetTimeText(string time)
    {
        if (TimerText != null)
            TimerText.text = "<size=14>" + I2.Loc.ScriptLocalization.Get("IAP Screen/Special Offer Timer Text") + "</size><color=red> " + time + "</color>";
    }
}
