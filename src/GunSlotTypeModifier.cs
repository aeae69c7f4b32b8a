/*
 * Holds per-slot-type multipliers for gun damage, range and fire rate. Sliders keep each between 0
 * and 1, and each defaults to 1.
 */
using UnityEngine;

[System.Serializable]
public class GunSlotTypeModifier
{
    public SlotType SlotType;

    [Range(0.0f,1.0f)]
    [Space]
    public float Damage = 1.0f;
    [Range(0.0f, 1.0f)]
    [Space]
    public float Range = 1.0f;
    [Range(0.0f, 1.0f)]
    [Space]
    public float FireRate = 1.0f;
}
