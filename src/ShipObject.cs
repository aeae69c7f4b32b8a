/*
 * Holds a vehicle's data assets and its gun slots. Each GunSlot gives a slot type, whether the
 * player controls it, its mount points, rotations, limits and upgrade gun names.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class GunSlot
{
    public SlotType SlotType;
    public bool Controllable;

    public List<Transform> Locations = new List<Transform>();
    public List<float> YRotation = new List<float>();
    public List<Vector2> RotationLimit = new List<Vector2>();
    public List<string> UpgradeGunNames = new List<string>();
}

public class ShipObject : MonoBehaviour
{
    public ShipDataObject ShipData;
    public ShipDataObject EnemyData;
    public List<GunSlot> GunSlots = new List<GunSlot>();
}
