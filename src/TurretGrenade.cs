/*
 * Flies a grenade straight, in the same way as StraightShell. On impact it releases five cluster
 * bomblets from the pool before running the base hit handling. Each bomblet takes a share of the
 * grenade's damage, set by ClusterDamageMultiplier.
 */
using UnityEngine;
using DG.Tweening;
using WelbeVel.Utility;

public class TurretGrenade : Projectile
{
    public GameObject GrenadeClusterPrefab;

    public float ClusterDamageMultiplier = .5f;
    public float CompleteSpeed = 25;
    Tween tween;
    public Ease EaseType;
    float speed;
    Vector3 startpos;

    public Rigidbody Rigidbody { get; protected set; }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Rigidbody is set in Awake, which Unity runs before OnEnable on the same object, so it
        // exists here.
        Rigidbody.velocity = Vector3.zero;
        Rigidbody.angularVelocity = Vector3.zero;
        speed = CompleteSpeed;
    }

    protected override void Awake()
    {
        base.Awake();
        Rigidbody = GetComponent<Rigidbody>();
    }

    void FixedUpdate()
    {
        Rigidbody.velocity = transform.forward * speed;
        Vector3 diff = startpos - transform.position;
        float distance = diff.sqrMagnitude;
        // A squared distance of 1,000,000 equals 1000 units from startpos; beyond that, the
        // grenade pitches 2.5 degrees per second.
        if (distance > 1000000)
            transform.Rotate(Vector3.right * Time.deltaTime * 2.5f);
    }

    public override void SetProjectile(Transform _target, Vector3 targetPos, float dam, bool useDamageRadius, System.Action<Vector3> onHitCallback = null)
    {
        base.SetProjectile(_target, targetPos, dam, useDamageRadius, onHitCallback);

        transform.LookAt(targetPos);

        if (tween != null)
            tween.Kill();
        // Replacing the tween means each shot starts its own slowdown to half of CompleteSpeed
        // over five seconds.
        tween = DOTween.To(() => speed, x => speed = x, CompleteSpeed / 2, 5);

    }

    protected override void OnCollisionEnter(Collision collision)
    {
        for (int i = 0; i < 5; i++)
        {
            GameObject obj = EventManager.RequestSpawnProjectile(GrenadeClusterPrefab);
            TurretGrenadeCluster projectile = obj.GetComponent<TurretGrenadeCluster>();
            // For example, damage 40 with multiplier 0.5 gives each bomblet 20 damage; each
            // bomblet uses radial damage and gets no callback.
            projectile.SetProjectile(collision.transform, collision.transform.position, damage * ClusterDamageMultiplier, true, null);
            // Puts each bomblet on the grenade's layer, which is the layer its radial damage
            // search looks at.
            UtilityFunctions.SetLayerRecursively(obj, gameObject.layer);
            obj.transform.position = transform.position;
        }
        // Runs after the bomblets spawn, because the base handler despawns the grenade.
        base.OnCollisionEnter(collision);
    }


    protected override void SelfDestruct()
    {
        // Clears motion before the grenade goes back to the pool.
        Rigidbody.velocity = Vector3.zero;
        Rigidbody.angularVelocity = Vector3.zero;
        base.SelfDestruct();
    }
}
