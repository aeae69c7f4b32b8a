/*
 * Describes a special weapon whose gameplay stats are 0–1 fractions, turned into real values by
 * the two Calculate methods. Separate fractions are kept for UI display.
 */
using UnityEngine;

[System.Serializable]
[CreateAssetMenu(fileName = "SpecialGunData", menuName = "Warships/SpecialGunData", order = 1)]
public class SpecialGun : ScriptableObject
{
    
    private const float MAX_DAMAGE = 600f;
    private const float MIN_DAMAGE = 0;
    private const float MAX_FIRE_RATE = 0;
    private const float MIN_FIRE_RATE = 10;

    public string ID;
    [Space]
    public string Name;
    [TextArea]
    public string Description;

    [Space]
    [Range(0F, 1F)]
    public float FireRate;
    [Range(0F, 1F)]
    public float FireRateUI;

    [Space]
    [Range(0F, 1F)]
    public float Damage;
    [Range(0F, 1F)]
    public float DamageUI;

    [Space]
    public int Duration;
    public int CoolDown;

    [Space]
    public CurrencyType CurrencyType;
    public int Price;
    public TurretType TurretType;
    public ProjectileType ProjectileType;

    public ResourceSprite Sprite;
    public ResourceGameObject Prefab;

    public float CalculateDamage()
    {
        // A Damage of 0.5 gives 600 × 0.5 = 300.
        return MAX_DAMAGE * Damage;
    }

    public float CalculateFireRate()
    {
     // This evaluates as 10 - 10 × FireRate: 0 gives 10, 0.25 gives 7.5 and 1 gives 0.
     return MIN_FIRE_RATE +  - 10 * FireRate;
    }
}
