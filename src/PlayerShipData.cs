/*
 * Describes a purchasable player ship: its prices, purchase flags, shop camera, normalized stat
 * ranges, gun slot modifiers, upgrade costs and skins. The lookup methods turn a skin id, an
 * upgrade slot or a gun slot type into the matching configured entry.
 */
using System;
using UnityEngine;
using WelbeVel.IAP.UI;

[Serializable]
[CreateAssetMenu(fileName = "PlayerShipData", menuName = "Warships/PlayerShipData", order = 1)]
public class PlayerShipData : ShipDataObject
{
    [Header("Item Info")]
    public int SoftCurrency = 0;
    public int HardCurrency = 0;
    public bool IAPOnly;
    public bool DailyRewards;
    public bool UseGlowingAmmo;
    public bool BuildInTurret;
    public bool NoTurret;

    [Header("IAP")]
    [IAPProductsName]
    public string IAPId;
    public bool Locked = true;
    public float RewardMultiplier = 1f;

    public CameraSetting ShopCameraSettings;

    public bool SpecialBuyMessage;
    public string SpecialMessage;

    [Header("Ship Stats")]
    [Range(0F, 1F)]
    public float PrimaryGunLvlMin;
    [Range(0F, 1F)]
    public float PrimaryGunLvlMax;
    public float CommanderPrimaryDamage;

    [Space]
    [Range(0F, 1F)]
    public float AutomaticGunLvlMin;
    [Range(0F, 1F)]
    public float AutomaticGunLvlMax;
    public float CommanderAutomaticDamage;

    [Space]
    [Range(0F, 1F)]
    public float ArmorLvlMin;
    [Range(0F, 1F)]
    public float ArmorLvlMax;
    public float CommanderArmor;

    [Space]
    [Range(0F, 1F)]
    public float SpeedLvlMin;
    [Range(0F, 1F)]
    public float SpeedLvlMax;
    public float CommanderSpeed;

    [Space]
    public GunSlotTypeModifier[] GunModifiers;

    [Space]
    public UpgradeInfo[] UpgradeItems;

    [Header("Skins")]
    public Skin[] Skins;
    public Skin GetSkin(string id)
    {
        // A null or empty id falls back to the entry whose Id is "Default". A non-empty id yields
        // null when Skins is unassigned or when no entry matches.
        if (string.IsNullOrEmpty(id))
        {
            return Array.Find(Skins, a => a.Id == "Default");
        }
        else if (Skins != null)
        {
            return Array.Find(Skins, a => a.Id == id);
        }

        return null;
    }

    /// <summary>
    /// getMax selects the upper bound, and slots without a case here return 0.
    /// </summary>
    public float GetUpgradeLevel(UpgradeSlotType slot, bool getMax = false)
    {
        switch (slot)
        {
            case UpgradeSlotType.PrimairyGun:
                return getMax ? PrimaryGunLvlMax : PrimaryGunLvlMin;
            case UpgradeSlotType.SecondaryGun:
                return getMax ? AutomaticGunLvlMax : AutomaticGunLvlMin;
            case UpgradeSlotType.Armor:
                return getMax ? ArmorLvlMax : ArmorLvlMin;
            case UpgradeSlotType.Speed:
                return getMax ? SpeedLvlMax : SpeedLvlMin;
            default:
                return 0f;
        }
    }

    public GunSlotTypeModifier GetGunModifiers(SlotType slotType)
    {
        GunSlotTypeModifier modifer = Array.Find(GunModifiers, a => a.SlotType == slotType);

        // When no entry matches, a new default modifier is returned, so callers get an object
        // instead of null.
        if (modifer == null)
        {
            return new GunSlotTypeModifier();
        }

        return modifer;
    }

    [Serializable]
    public class UpgradeInfo
    {
        public UpgradeSlotType UpgradeSlot;
        public UpgradeCurrency[] UpgradeCurrencys;
    }

    [Serializable]
    public class UpgradeCurrency
    {
        public int Currency;
        public CurrencyType CurrencyType = CurrencyType.SoftCurrency;
    }
}
