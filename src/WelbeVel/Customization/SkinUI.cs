/*
 * Provides the skin page of the customization shop for the current ship, with paging handled by
 * CustomizationUI. UpdateItems fills each slot from _playerShipData.Skins. Preview applies a skin
 * to the garage model only, Equip saves it into ShipStats, and Buy charges hard currency, unlocks
 * the skin under "UnlockedSkins" and equips it. OnDisable re-applies the saved skin so an unbought
 * preview does not remain.
 */
using UnityEngine;
using WelbeVel.Garage;

namespace WelbeVel.Customization
{
    public class SkinUI : CustomizationUI
    {
        protected override string unLockSaveId
        {
            get
            {
                // This is the key under which CustomizationUI stores the unlocked skin IDs.
                return "UnlockedSkins";
            }
        }

        protected override string analyticsId
        {
            get
            {
                return "SkinShop";
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            if (_garageMenu != null && _garageMenu.CurrentItem != null)
            {
                // This re-applies the saved SkinId and discards any skin left over from a preview.
                _garageMenu.CurrentItem.SetSkin(_garageMenu.CurrentItem.ShipStats.SkinId);
            }
            if (VideoAdButton != null)
            {
                VideoAdButton.onClick.RemoveListener(OnClickVideoAd);
            }
        }

        protected override void UpdateItems(int index, bool resetSelection = false)
        {
            base.UpdateItems(index);
            // Without ship data the length is 0, so every slot is hidden.
            int dataLength = _playerShipData != null ? _playerShipData.Skins.Length : 0;
            for (int i = 0; i < ListItems.Length; i++)
            {
                int dataIndex = GetIndex(i, index);
                var skinItem = ListItems[i];
                // Slots past the data end are hidden. With 7 skins and 3 slots, for example, the
                // last page shows only one slot.
                if (dataIndex < dataLength)
                {
                    skinItem.gameObject.SetActive(true);
                    var skinData = _playerShipData.Skins[dataIndex];
                    bool unlocked = ItemUnlocked(skinData.Id);
                    var selected = _currentItemIndex == i;
                    // Equipped compares the skin with the ship's saved skin, not the previewed
                    // one.
                    var equipped = skinData.Id == SkinId(_garagePlayer.ShipStats.SkinId);
                    skinItem.SetIcon(skinData.Sprite.Value);
                    skinItem.SetPrice(skinData.Cost);
                    // With resetSelection the highlight follows the equipped skin instead of the
                    // stored slot.
                    skinItem.Selected.Invoke(resetSelection ? equipped : selected);
                    skinItem.Equipped.Invoke(equipped);
                    skinItem.Unlocked.Invoke(!unlocked);
                    // Equipped takes precedence over unlocked, and unlocked takes precedence over
                    // locked, so each slot gets exactly one button.
                    if (equipped)
                    {
                        skinItem.SetState(SkinItem.ButtonLocked.Selected);
                        if (resetSelection)
                        {
                            // The selection is a slot of the shown page, as the selected test above.
                            _currentItemIndex = i;
                        }
                    }
                    else if (unlocked)
                    {
                        skinItem.SetState(SkinItem.ButtonLocked.Equip);
                    }
                    else
                    {
                        skinItem.SetState(SkinItem.ButtonLocked.Preview);
                    }
                }
                else
                {
                    skinItem.gameObject.SetActive(false);
                }
            }
        }

        protected override void OnEquipClick(int index)
        {
            base.OnEquipClick(index);
            int dataIndex = GetIndex(index);
            // The slot index is mapped to a skin through the current page.
            var skinData = _playerShipData.Skins[dataIndex];
            _garagePlayer.ShipStats.SkinId = skinData.Id;
            // Saving happens before the model and the list are refreshed, so the redraw sees the
            // new SkinId.
            _garagePlayer.Save();
            _garagePlayer.SetSkin(skinData.Id);
            UpdateItems(_currentPageIndex);
        }

        protected override void OnPreviewClick(int index)
        {
            base.OnPreviewClick(index);
            int dataIndex = GetIndex(index);
            var skinData = _playerShipData.Skins[dataIndex];
            _garagePlayer.SetSkin(skinData.Id);
            if (BuyButton != null)
            {
                // The buy button shows only for a locked skin and is priced with its Cost.
                BuyButton.gameObject.SetActive(!ItemUnlocked(skinData.Id));
                BuyButton.Text.text = skinData.Cost.ToString();
            }
            if (VideoAdButton != null)
            {
                // The video-ad button appears only when the previewed skin is locked and sits in
                // slot 1.
                VideoAdButton.gameObject.SetActive(!ItemUnlocked(skinData.Id) && index == 1);
            }
        }

        protected override void OnBuyClick(int index)
        {
            base.OnBuyClick(index);
            int dataIndex = GetIndex(index);
            var skinData = _playerShipData.Skins[dataIndex];
            // Skins are always charged in hard currency.
            var purchaseSuccess = Account.Instance.PurchaseItem(skinData.Cost, CurrencyType.HardCurrency);
            if (purchaseSuccess)
            {
                UnlockItem(skinData.Id);
                // On success, equipping saves and redraws at once. On failure this method changes
                // nothing further.
                OnEquipClick(index);
            }
        }

        /// <summary>
        /// The last page index: a partly filled last page counts, e.g. 7 skins over 3 slots gives 2.
        /// </summary>
        protected override int CalcMaxPages()
        {
            int dataLength = _playerShipData != null ? _playerShipData.Skins.Length : 0;
            return Mathf.Max(0, Mathf.CeilToInt((float)dataLength / ListItems.Length) - 1);
        }
    }
}
