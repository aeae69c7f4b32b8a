/*
 * One ship skin: its id, price, ship and turret materials, and sprite.
 */
using UnityEngine;

[System.Serializable]
public class Skin
{
    public string Id;
    public int Cost;

    public Material SkinMaterial;
    public Material TurretMaterial;
    public ResourceSprite Sprite;
}
