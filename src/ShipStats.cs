/*
 * Serializable per-ship progress: unlock state, chosen skin id, flag id and special gun id, and a
 * level for each upgrade slot.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class UpgradeSlotInfo
{
    public int Level;
    public UpgradeSlotType SlotType;
}

[Serializable]
public class ShipStats
{
    public bool Unlocked;
    public string SkinId;
    public string FlagId;
    public string SpecialGunId;
    public List<UpgradeSlotInfo> Upgrades = new List<UpgradeSlotInfo>();

    public UpgradeSlotInfo GetUpgrade(UpgradeSlotType slotType)
    {
        // The method returns null both when the list is missing and when no entry has the
        // requested slot.
        if (Upgrades == null)
        {
            return null;
        }

        return Upgrades.Find(x => x.SlotType == slotType);
    }
}
