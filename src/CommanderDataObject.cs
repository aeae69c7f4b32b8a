/*
 * Stores one commander's identity, currency balances and four stats, which the inspector sliders
 * keep between 0 and 1. GetCommanderValue turns an upgrade slot into the matching stat, so code
 * that works by slot can read a commander's bonus.
 */
using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// Manages the stats of a given commander.
/// </summary>
[CreateAssetMenu(fileName = "Commander", menuName = "Warships/Commander", order = 1)]
[System.Serializable]
public class CommanderDataObject : ScriptableObject
{
    [Header("Commander Info")]
    public string Name;
    public Sprite Avatar;
    public Sprite AvatarBW;
    public int Rank;

    [Header("Currency")]
    public int SoftCurrency;
    public int HardCurrency;

    [Header("Stats")]
    [Range(0.0f,1.0f)]
    public float PrimaryGun;
    [Range(0.0f, 1.0f)]
    public float AutomaticGun;
    [Range(0.0f, 1.0f)]
    public float Armor;
    [Range(0.0f, 1.0f)]
    public float Speed;

    public bool Locked = true;

    /// <summary>
    /// SecondaryGun reads AutomaticGun. Any slot type not listed in the switch falls through and
    /// returns 0, so it gets no commander bonus.
    /// </summary>
    public float GetCommanderValue(UpgradeSlotType upgradeSlot)
    {
        switch (upgradeSlot)
        {
            case UpgradeSlotType.PrimairyGun:
                return PrimaryGun;
            case UpgradeSlotType.SecondaryGun:
                return AutomaticGun;
            case UpgradeSlotType.Armor:
                return Armor;
            case UpgradeSlotType.Speed:
                return Speed;
        }

        return 0;
    }
}
