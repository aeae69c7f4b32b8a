/*
 * Forms the shared base for pooled shells. OnEnable arms a timer that despawns the shell after
 * selfDestructTime, and SetProjectile stores the damage, the owner and the hit callback for one
 * shot. On collision, the shell damages any Health it finds, plays effects, can damage others
 * nearby, and always despawns. Subclasses override SetProjectile and SelfDestruct and call the
 * base versions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using WelbeVel.Audio;

public class Projectile : MonoBehaviour
{
    [Header("Projectile")]
    [ReadOnly]
    public float damage;
    [Header("FX")]
    public GameObject HitFX;
    public GameObject DestroyFX;
    public Transform shipOrigin;
    [Header("Audio")]
    public AudioClip HitClip;
    public AudioClip DestroyClip;

    [Header("Physics")]
    public float AddExplosionForce;
    public float ExplosionRadius;

    protected System.Action<Vector3> onHitEnemyCallback;

    /// <summary>
    /// After this time destory the arrow
    /// </summary>
    public float selfDestructTime = 10.0f;

    [Header("Damage Radius")]
    public bool UseDamageRadius = true;
    public float DamageRadius = 5.0f;

    protected virtual void Awake()
    {
    }

    protected virtual void OnEnable()
    {
        // A pooled shell may still hold a timer from its last use, so that timer is cleared before
        // a new one is set.
        CancelInvoke();
        Invoke("SelfDestruct", selfDestructTime);
    }


    public virtual void SetProjectile(Transform start, Vector3 target, float dam, bool useDamageRadius, System.Action<Vector3> callback = null)
    {
        damage = dam;

        //get the start transform
        shipOrigin = start.root;
        UseDamageRadius = useDamageRadius;

        onHitEnemyCallback = callback;
    }

    protected virtual void OnCollisionEnter(Collision collision)
    {
        // Looks for Health in three places in turn: the hit object, then its root, then its
        // parents.
        var h = collision.gameObject.GetComponent<Health>();
        if (h == null)
        {
            h = collision.transform.root.GetComponent<Health>();
        }
        if (h == null)
        {
            h = collision.transform.GetComponentInParent<Health>();
        }
        if (h != null)
        {
            h.TakeDamage(damage);
            h.lastAttacker = shipOrigin;

            if (onHitEnemyCallback != null)
            {
                // Receives the first contact point of the collision, and only when a Health was
                // hit.
                onHitEnemyCallback(collision.contacts[0].point);
            }

            if (HitFX != null)
            {
                PlayFX(HitFX);
                AudioManager.Instance.PlayOneShot(HitClip, 0.1f);
            }
        }
        else
        {
            if (DestroyFX != null)
            {
                PlayFX(DestroyFX);
                AudioManager.Instance.PlayOneShot(DestroyClip, 0.5f);
            }
        }

        // Radial damage also runs when nothing with Health was hit directly; in that case h is
        // null.
        if (UseDamageRadius)
        {
            RadialDamage(h);
        }

        SelfDestruct();
    }

    protected void RadialDamage(Health healthHitObj)
    {
        //Check for explosion damage to nearby objects
        //Need to use layermask to avoid colliding with the arrow and the owner
        Collider[] hitColliders = Physics.OverlapSphere(transform.position, DamageRadius, 1 << gameObject.layer);

        List<Health> healths = new List<Health>();
        // The direct hit is listed first, so it does not take damage a second time; a null entry
        // here is harmless.
        healths.Add(healthHitObj);
        foreach (Collider col in hitColliders)
        {
            Health health = col.transform.GetComponentInParent<Health>();

            // Several colliders can belong to one Health, and the list makes sure each Health is
            // damaged only once, with full damage and no falloff.
            if (health == null || healths.Contains(health))
            {
                continue;
            }
            health.TakeDamage(damage);
            healths.Add(health);
        }
    }

    protected virtual void PlayFX(GameObject fx)
    {
        // Effects come from the same pool as projectiles and appear where the shell is at that
        // moment.
        GameObject go = EventManager.RequestSpawnProjectile(fx);
        go.transform.position = transform.position;
    }

    /// <summary>
    /// despawn
    /// </summary>
    protected virtual void SelfDestruct()
    {
        // Cancelling the timer stops a shell that was despawned by a collision from being
        // despawned again by the timer.
        CancelInvoke("SelfDestruct");
        EventManager.DespawnProjectile(transform.gameObject);
    }

    /// <summary>
    /// Needed for SendMessage
    /// </summary>
    public void DoSelfDestruct()
    {
        SelfDestruct();
    }
}
