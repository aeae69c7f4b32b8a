/*
 * Fires a fixed set of MachineGunBullet objects one after another at a point, and tears itself
 * down once every one of them has reported being destroyed. OnEnable resets the counter and
 * subscribes to each bullet's OnDestroy. SelfDestruct hides the bullets and unsubscribes from
 * them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MachineGunFire : Projectile
{
    public MachineGunBullet[] burstFire;
    public float burstSpeed = 0.15f;

    private int bulletsDestroyed;
    
    protected override void Awake()
    {

    }

    protected override void OnEnable()
    {
        base.OnEnable();
        bulletsDestroyed = 0;
        for (int i =0; i<burstFire.Length; i++ )
        {
            burstFire[i].OnDestroy += BulletDestroyed;
        }

    }

    public override void SetProjectile(Transform start, Vector3 target, float dam, bool useDamageRadius, Action<Vector3> onHitCallback = null )
    {
        transform.LookAt(target);
        for(int i=0;i< burstFire.Length; i++)
        {
            burstFire[i].transform.position = transform.position;
            burstFire[i].transform.LookAt(target);
            burstFire[i].gameObject.layer = gameObject.layer;
        }
        
        StartCoroutine(DoBurstFire(start, target, dam, useDamageRadius));
    }

    IEnumerator DoBurstFire(Transform start, Vector3 target, float dam, bool useDamageRadius)
    {
        for (int i = 0; i < burstFire.Length; i++)
        {
            // This object is moved back to the launcher before each shot.
            transform.position = start.position;
            burstFire[i].gameObject.SetActive(true);
            burstFire[i].SetProjectile(start, target, dam, useDamageRadius);

            // Bullets go out burstSpeed apart: three bullets at 0.15 fire at 0, 0.15 and 0.30
            // seconds.
            yield return new WaitForSeconds(burstSpeed);
        }
    }

    void BulletDestroyed()
    {
        bulletsDestroyed++;
        // Equality means every bullet in the array has reported once since OnEnable reset the
        // counter.
        if (bulletsDestroyed == burstFire.Length)
        {
            SelfDestruct();
        }
    }

    protected override void SelfDestruct()
    {
        for (int i = 0; i < burstFire.Length; i++)
        {
            burstFire[i].gameObject.SetActive(false);
            burstFire[i].OnDestroy -= BulletDestroyed;
        }
        base.SelfDestruct();
    }
}
