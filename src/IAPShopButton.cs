using UnityEngine;
using WelbeVel.IAP.UI;
using WelbeVel.Garage;

/// <summary>
/// Purchase button that follows the ship selected in the garage and hides itself once that ship's
/// product has been bought.
/// </summary>
public class IAPShopButton : IAPButtonDefault
{
    public GarageMenu GarageMenu;

    protected override void OnEnable()
    {
        base.OnEnable();

        if (GarageMenu != null)
        {
            // Removed first, as the subscription is kept while the button is hidden.
            GarageMenu.OnItemChanged -= OnItemChanged;
            GarageMenu.OnItemChanged += OnItemChanged;

            // Called right away so the button shows the current selection without waiting for a
            // change.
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

    protected void OnItemChanged()
    {
        if (GarageMenu.CurrentItem != null)
        {
            SetProduct(GarageMenu.CurrentItem.PlayerShipData.IAPId);

            // Hidden, the button still follows the garage and shows again for an unbought ship.
            gameObject.SetActive(!IAPProduct.IsPurchased);
        }
    }
}
