/*
 * Bundles the damage, range and fire-rate Range values of one gun.
 */
using System;
using UnityEngine;

[Serializable]
public class GunInfo
{
    public Range Damage;
    public Range Range;
    public Range FireRate;
}
