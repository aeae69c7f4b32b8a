/*
 * Holds one projectile type's fire rate, damage and range, its turret duration and cooldown, and
 * the clips to choose from when firing.
 */
using UnityEngine;

[System.Serializable]
[CreateAssetMenu(fileName = "Projectile", menuName = "Warships/Projectile", order = 1)]
public class ProjectileData : ScriptableObject
{
    [Header("Projectile Info")]
    public ProjectileType ProjectileType;
    public float FireRate;
    public float Damage;
    public float Range;

    [Header("Turret Data")]
    public float Duration;
    public float Cooldown;

    public AudioClip[] FireSounds;
}
