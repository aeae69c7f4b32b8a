/*
 * Steers a homing rocket. FixedUpdate pushes it forward at Speed. Update raises Speed toward
 * double its starting value and turns the rocket toward its target, or toward the closest point on
 * the target's BoundsBox. SelfDestruct clears the target and restores Speed, so a pooled rocket
 * starts each flight the same way.
 */
using UnityEngine;
using DG.Tweening;
using WelbeVel.BoundsBox;

public class TurretRocket : Projectile
{
    public Ease EaseType;
    public float Speed;
    public float Acceleration;
    public float RotationSpeed;

    public Transform Newtarget;
    Health targetHealth;
    float startSpeed;
    Quaternion targetRotation;
    Transform player;
    BoundsBox boundsBox;

    public Rigidbody Rigidbody { get; protected set; }

    protected override void Awake()
    {
        base.Awake();
        Rigidbody = GetComponent<Rigidbody>();

        // The player is fetched once, when the rocket first wakes.
        player = EventManager.RequestPlayer();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Records the base speed at each enable; SelfDestruct resets Speed to it, so the doubling
        // does not build up across reuses.
        startSpeed = Speed;
    }

    public override void SetProjectile(Transform _target, Vector3 targetPos, float dam, bool useDamageRadius, System.Action<Vector3> onHitCallback = null)
    {
        Newtarget = _target;
        if (Newtarget != null)
        {
            // A BoundsBox on the target or its parents lets the rocket aim at the nearest point of
            // the target's volume instead of its pivot.
            boundsBox = Newtarget.GetComponentInParent<BoundsBox>();
            base.SetProjectile(_target, targetPos, dam, useDamageRadius, onHitCallback);
        }
        else
        {
            // Without a target the rocket itself is the start, so damage, radius and callback are
            // still this shot's.
            base.SetProjectile(transform, targetPos, dam, useDamageRadius, onHitCallback);
        }
        transform.LookAt(targetPos);
    }

    void FixedUpdate()
    {
        Rigidbody.velocity = transform.forward * Speed;
    }

    void Update()
    {
        if (startSpeed * 2 != Speed)
            Speed = Mathf.MoveTowards(Speed, startSpeed * 2, Time.deltaTime * 10);
        if (Newtarget == null)
            return;
        Vector3 targetDir = boundsBox != null ? boundsBox.ClosestPoint(Newtarget.position) - transform.position : Newtarget.position - transform.position;
        targetRotation = Quaternion.LookRotation(targetDir);
        // The turn rate scales with RotationSpeed and frame time, so higher values home in faster.
        transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, Time.deltaTime * RotationSpeed);
    }

    void SetTarget(Transform currentTarget)
    {
        Newtarget = currentTarget;
    }

    protected void GetBestTarget()
    {
        //first, get the closest and closest to the front of the player
        Newtarget = AirstrikeSpawner.FindClosedTarget(player, 50);

        if (Newtarget == null)
        {
            //get the target
            EventManager.RequestTarget(SetTarget);
        }

        //If still nothing, then shoot to random targets
        if (Newtarget == null)
        {
            Newtarget = EventManager.RequestRandomEnemy(transform);
        }

    }

    protected override void SelfDestruct()
    {
        Newtarget = null;
        Rigidbody.velocity = Vector3.zero;
        Rigidbody.angularVelocity = Vector3.zero;
        targetRotation = Quaternion.identity;
        Speed = startSpeed;
        base.SelfDestruct();
    }
}
