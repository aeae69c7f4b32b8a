/*
 * Copies the garage's current ship name and flag onto every assigned label and image. Start looks
 * up the menu registered as "Shop", subscribes to its item changes and fills everything once. Null
 * array entries are skipped, and if there is no current item, nothing changes.
 */
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.Garage;

public class CurrentShipUI : MonoBehaviour
{
    public Text[] NameTexts;
    protected GarageMenu _garageMenu;

    public Image[] Flags;

    public void Start()
    {
        // The instance must be a GarageMenu. Otherwise `as` yields null and the subscription below
        // throws.
        _garageMenu = ItemSelect<GaragePlayer>.GetInstance("Shop") as GarageMenu;
        _garageMenu.OnItemChanged += OnItemChanged;
        OnItemChanged();
    }

    protected void OnItemChanged()
    {
        if (_garageMenu.CurrentItem != null)
        {
            for(int i =0; i < NameTexts.Length;i++)
            {
                if (NameTexts[i] != null)
                {
                    NameTexts[i].text = _garageMenu.CurrentItem.Data.UIFriendlyName;
                }
            }
            for(int i =0; i < Flags.Length;i++)
            {
                if (Flags[i] != null)
                {
                    Flags[i].sprite = _garageMenu.CurrentItem.Data.UIFlag;
                }
            }
        }
    }
}
