/*
 * Bomb drop that fires homing missiles. Awake takes the homing missile shell from Database and the
 * airstrike special damage from EventManager. FireAway spawns one projectile at this position,
 * aims it at the target with that damage, and starts reloading.
 */
using System.Collections;
using UnityEngine;
using WelbeVel;

public class HomingMissileDrop : BombDrop
{
    private float damage = 0f;

    // Use this for initialization
    protected override void Awake()
    {
        Bomb = Singleton<Database>.Instance.GetProjectile(ProjectileType.HomingMissile).Shell;

        damage = EventManager.RequestSpecialDamage(SpecialType.Airstrike);
    }

    protected override IEnumerator FireAway(Transform target)
    {
        isFiring = true;

        // Attack runs before Reload starts, within the same frame.
        Attack(target);

        StartCoroutine(Reload());

        yield return null;
    }

    public virtual void Attack(Transform target)
    {
        GameObject projectile = EventManager.RequestSpawnProjectile(Bomb);
        projectile.transform.position = transform.position;
        HomingAirstrike drop = projectile.GetComponent<HomingAirstrike>();
        drop.SetProjectile(target, target.position, damage, true, null);
    }
}
