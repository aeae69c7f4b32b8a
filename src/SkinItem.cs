/*
 * Represents one slot in a customization list. Its setters update the price, icon and currency
 * image, skipping unassigned references. SetState shows only the button that matches ButtonLocked.
 * The lists invoke the BoolEvents with selected, equipped and locked flags.
 */
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.UI;

public class SkinItem : MonoBehaviour
{
    /// <summary>
    /// Each state shows exactly one of the three buttons and hides the other two.
    /// </summary>
    public enum ButtonLocked
    {
        Preview = 0,
        Equip = 1,
        Selected = 2
    }

    public Text PriceText;
    public Image SkinImage;
    public Image CurrencyIcon;

    [Space]
    public UIButton EquipButton;
    public UIButton PreviewButton;

    public UIButton SelectedButton;

    public UIButton SkinImageButton;

    [Space]
    public BoolEvent Equipped;

    public BoolEvent Selected;
    /// <summary>
    /// SkinUI and WeaponsUI invoke this with the inverse of their unlocked test, so it receives
    /// true while the item is locked.
    /// </summary>
    public BoolEvent Unlocked;

    public void SetIcon(Sprite icon)
    {
        if (SkinImage != null)
        {
            SkinImage.sprite = icon;
        }
    }

    public void SetState(ButtonLocked lockedType)
    {
        if (EquipButton != null)
        {
            // Unassigned buttons are skipped, and the other buttons still update.
            EquipButton.gameObject.SetActive(lockedType == ButtonLocked.Equip);
        }
        if (PreviewButton != null)
        {
            PreviewButton.gameObject.SetActive(lockedType == ButtonLocked.Preview);
        }
        if (SelectedButton != null)
        {
            SelectedButton.gameObject.SetActive(lockedType == ButtonLocked.Selected);
        }
    }

    public void SetPrice(int value)
    {
        if (PriceText != null)
        {
            // The price is shown as a plain integer with no currency formatting.
            PriceText.text = value.ToString();
        }
    }

    public void SetCurrencyIcon(Sprite sprite)
    {
        if (CurrencyIcon != null)
        {
            CurrencyIcon.sprite = sprite;
        }
    }
}
