/*
 * Provides the special-weapon page of the customization shop, with data from Database.SpecialGuns,
 * and each gun has its own price currency. UpdateItems fills slots as the skin page does and shows
 * the equipped gun's stats. Preview swaps the garage gun and animates the stat bars with DOTween.
 * Equip saves SpecialGunId, and Buy charges the gun's currency, unlocks the gun under
 * "UnlockedWeapons" and equips it. OnDisable restores the saved gun on the current ship.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.Garage;
using WelbeVel.UI;

namespace WelbeVel.Customization
{
    public class WeaponsUI : CustomizationUI
    {
        [Header("Weapon info")]
        public Text NameText;

        public Text DescriptionText;
        public Text DurationText;
        public Text CoolDown;
        public Image Damage;
        public Image FireRate;
        /// <summary>
        /// This holds the damage and fire-rate fill tweens, so KillTweans can stop both before a
        /// new preview starts.
        /// </summary>
        protected Tween[] _tweens = new Tween[2];

        protected override string unLockSaveId
        {
            get
            {
                return "UnlockedWeapons";
            }
        }

        protected override string analyticsId
        {
            get
            {
                return "WeaponsShop";
            }
        }

        protected override void UpdateItems(int index, bool resetSelection = false)
        {
            base.UpdateItems(index);
            // The gun list is global, unlike skins, so it does not depend on the current ship.
            int dataLength = Database.Instance.SpecialGuns.Count;
            // If the equipped gun is not on the shown page, this stays 0 and the stats panel shows
            // the first gun.
            int currentGunID = 0;
            for (int i = 0; i < ListItems.Length; i++)
            {
                int dataIndex = GetIndex(i, index);
                var skinItem = ListItems[i];
                if (dataIndex < dataLength)
                {
                    skinItem.gameObject.SetActive(true);
                    var skinData = Database.Instance.SpecialGuns[dataIndex];
                    bool unlocked = ItemUnlocked(skinData.ID);
                    var selected = _currentItemIndex == i;
                    var equipped = skinData.ID == SkinId(_garagePlayer.ShipStats.SpecialGunId);
                    skinItem.SetCurrencyIcon(GetCurrencyIcon(skinData.CurrencyType));
                    skinItem.SetIcon(skinData.Sprite.Value);
                    skinItem.SetPrice(skinData.Price);
                    skinItem.Equipped.Invoke(equipped);
                    skinItem.Selected.Invoke(resetSelection ? equipped : selected);
                    skinItem.Unlocked.Invoke(!unlocked);
                    if (equipped)
                    {
                        skinItem.SetState(SkinItem.ButtonLocked.Selected);
                        // The data index is recorded, not the slot index, because it indexes
                        // SpecialGuns below.
                        currentGunID = dataIndex;
                        if (resetSelection)
                        {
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
            // This needs at least one entry in SpecialGuns, since index 0 is read even when the
            // list is empty.
            SetWeaponStats(Database.Instance.SpecialGuns[currentGunID]);
        }

        protected override void OnDisable()
        {
            if( _garageMenu != null && _garageMenu.CurrentItem != null)
            {
                // This restores the saved gun and drops any gun left over from a preview.
                _garageMenu.CurrentItem.SetSpecialGun(_garageMenu.CurrentItem.ShipStats.SpecialGunId);
            }
        }

        protected override void OnEquipClick(int index)
        {
            base.OnEquipClick(index);
            int dataIndex = GetIndex(index);
            var gunData = Database.Instance.SpecialGuns[dataIndex];
            _garagePlayer.ShipStats.SpecialGunId = gunData.ID;
            _garagePlayer.Save();
            _garagePlayer.SetSpecialGun(gunData.ID);
            // UpdateItems then sets the stats again from the equipped gun, which is this one.
            SetWeaponStats(gunData);
            UpdateItems(_currentPageIndex);
        }

        protected override void OnPreviewClick(int index)
        {
            base.OnPreviewClick(index);
            // Running tweens are stopped first so that two fills do not drive the same image at
            // once.
            KillTweans();
            int dataIndex = GetIndex(index);
            var skinData = Database.Instance.SpecialGuns[dataIndex];

            SetWeaponStats(skinData);
            if(_garagePlayer != null)
            {
                _garagePlayer.SetSpecialGun(skinData.ID);
            }
            if (BuyButton != null)
            {
                BuyButton.gameObject.SetActive(!ItemUnlocked(skinData.ID));
                BuyButton.Text.text = skinData.Price.ToString();
                if (CurrentCurrency != null)
                {
                    // Here CurrentCurrency is an image whose sprite follows the previewed gun's
                    // currency. It is updated only when a BuyButton exists.
                    CurrentCurrency.sprite = GetCurrencyIcon(skinData.CurrencyType);
                }
            }
        }

        protected virtual void SetWeaponStats(SpecialGun gun)
        {
            if (NameText != null) { NameText.text = gun.Name; }
            if (DescriptionText != null) { DescriptionText.text = gun.Description; }
            // Durations are shown with a plain suffix, so a Duration of 5 gives "5 sec".
            if (DurationText != null) { DurationText.text = gun.Duration.ToString() + " sec"; }
            if (CoolDown != null) { CoolDown.text = gun.CoolDown.ToString() + " sec"; }
            // The tween fills to DamageUI over 1 second. SetUpdate(true) runs it on unscaled time,
            // so it still animates when Time.timeScale is 0.
            if (Damage != null) { _tweens[0] = Damage.DOFillAmount(gun.DamageUI, 1f).SetUpdate(true).SetEase(Ease.InOutQuart); }
            if (FireRate != null) { _tweens[1] = FireRate.DOFillAmount(gun.FireRateUI, 1f).SetUpdate(true).SetEase(Ease.InOutQuart); }
        }

        protected override void OnBuyClick(int index)
        {
            base.OnBuyClick(index);
            int dataIndex = GetIndex(index);
            var gunData = Database.Instance.SpecialGuns[dataIndex];
            // Unlike skins, the gun's own CurrencyType is charged.
            var purchaseSuccess = Account.Instance.PurchaseItem(gunData.Price, gunData.CurrencyType);
            if (purchaseSuccess)
            {
                UnlockItem(gunData.ID);
                OnEquipClick(index);
            }
        }

        protected override int CalcMaxPages()
        {
            // This uses the same last-page formula as SkinUI. For example, 5 guns over 3 slots
            // gives ceil(1.67) − 1 = 1.
            return Mathf.Max(0, Mathf.CeilToInt((float)Database.Instance.SpecialGuns.Count / ListItems.Length) - 1);
        }

        protected void KillTweans()
        {
            // Entries stay null until the first SetWeaponStats with an assigned image, and null
            // entries are skipped.
            foreach(var tween in _tweens)
            {
                if (tween != null)
                {
                    tween.Kill();
                }
            }
        }
    }
}
