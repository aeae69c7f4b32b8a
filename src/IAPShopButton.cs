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
            GarageMenu.OnItemChanged += OnItemChanged;

            // Called right away so the button shows the current selection without waiting for a
            // change.
            OnItemChanged();
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();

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

            // Hiding the button stops its OnEnable from running again until something else
            // reactivates it.
            gameObject.SetActive(!IAPProduct.IsPurchased);
        }
    }
}
