/*
 * Scatters a bomblet from a grenade burst. SetProjectile gives it a random upward velocity and
 * turns its colliders off. A coroutine turns them back on 0.1 seconds later, so bomblets spawned
 * at the same point do not hit each other at once. Each physics step adds extra downward pull.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TurretGrenadeCluster : Projectile
{
    Collider[] colliders;
    float ExplosionBaseHeightVelocity = 5.0f;
    /// <summary>
    /// Random upward speed is added to the base upward speed, so the vertical launch speed falls
    /// between 5 and 10.
    /// </summary>
    float ExplosionHeightVelocity = 5.0f;
    float ExplosionDistanceVelocity = 10.0f;
    float gravityFactor = 0.15f;

    public Rigidbody Rigidbody { get; protected set; }

    protected override void OnEnable()
    {
        base.OnEnable();
        Rigidbody.velocity = Vector3.zero;
        Rigidbody.angularVelocity = Vector3.zero;
    }

    protected override void Awake()
    {
        base.Awake();
        Rigidbody = GetComponent<Rigidbody>();
        colliders = GetComponentsInChildren<Collider>();
        for (int i = 0; i < colliders.Length; i++)
        {
            colliders[i].enabled = false;
        }
    }

    private void FixedUpdate()
    {
        Vector3 velocity = Rigidbody.velocity;
        // Takes a fixed 0.15 off vertical velocity each physics step, not scaled by time.
        Rigidbody.velocity = new Vector3(velocity.x, velocity.y - gravityFactor, velocity.z);
    }

    public override void SetProjectile(Transform _target, Vector3 targetPos, float dam, bool useDamageRadius, System.Action<Vector3> onHitCallback = null)
    {
        for (int i = 0; i < colliders.Length; i++)
        {
            colliders[i].enabled = false;
        }

        base.SetProjectile(_target, targetPos, dam, useDamageRadius, onHitCallback);
        // The horizontal parts fall between -5 and 5, and the vertical part between 5 and 10.
        Rigidbody.velocity = new Vector3((Random.value - .5f) * ExplosionDistanceVelocity,
                                            ExplosionBaseHeightVelocity + Random.value * ExplosionHeightVelocity,
                                            (Random.value - .5f) * ExplosionDistanceVelocity);

        // Colliders were turned off just above; this brings them back after the delay.
        StartCoroutine(EnableColliders());
    }

    IEnumerator EnableColliders()
    {
        yield return new WaitForSeconds(.1f);
        for (int i = 0; i < colliders.Length; i++)
        {
            colliders[i].enabled = true;
        }
    }

    /// <summary>
    /// Stops motion before the bomblet returns to the pool.
    /// </summary>
    protected override void SelfDestruct()
    {
        Rigidbody.velocity = Vector3.zero;
        Rigidbody.angularVelocity = Vector3.zero;
        base.SelfDestruct();
    }
}
