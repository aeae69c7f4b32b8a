/*
 * Steers a physics-driven missile toward a target that it re-picks whenever the current one is
 * missing or AirstrikeSpawner reports it dead. Update chooses targets, ramps Speed and turns the
 * nose, while FixedUpdate pushes the Rigidbody along the nose at Speed. Targets come first from
 * the spawner's closest-to-player search, then from an EventManager target request, then from a
 * random enemy. If all of these fail, the missile self-destructs. SelfDestruct restores speed and
 * motion state before the base teardown.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class HomingAirstrike : Projectile
{
    public Ease EaseType;
    public float Speed;
    public float Acceleration;
    public float RotationSpeed;

    public Transform Newtarget;
    private Health targetHealth;

    private float startSpeed;
    private Quaternion targetRotation;

    private Transform player;

    public Rigidbody Rigidbody { get; protected set; }

    protected override void Awake()
    {
        base.Awake();
        Rigidbody = GetComponent<Rigidbody>();
        player = EventManager.RequestPlayer();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        startSpeed = Speed;
    }

    public override void SetProjectile(Transform _target, Vector3 targetPos, float dam, bool useDamageRadius, Action<Vector3> onHitCallback = null)
    {
        Newtarget = _target;
        base.SetProjectile(_target, targetPos, dam, useDamageRadius, onHitCallback);
        // The initial heading points at targetPos; Update then slerps the nose toward the live
        // target position.
        transform.LookAt(targetPos);
    }

    void FixedUpdate()
    {
        if (Newtarget != null)
        {
            Rigidbody.velocity = transform.forward * Speed;
        }
    }

    void Update()
    {

        if (Newtarget == null)
        {
            GetBestTarget();
        }
        else if (AirstrikeSpawner.TargetDead(Newtarget))
        {
            GetBestTarget();
        }
        

        if (Newtarget != null)
        {     
            if (startSpeed * 2 != Speed)
            {
                // Speed rises by 10 per second toward twice the start speed; from 20 it reaches 40
                // after 2 seconds and then stays there.
                Speed = Mathf.MoveTowards(Speed, startSpeed * 2, Time.deltaTime * 10);
            }

            Vector3 direction = Newtarget.position - transform.position;
            targetRotation = Quaternion.LookRotation(direction);

            transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, Time.deltaTime * RotationSpeed);
        }
        else
        {
            SelfDestruct();
        }
    }

    private void SetTarget(Transform currentTarget)
    {
        Newtarget = currentTarget;
    }
    protected void GetBestTarget()
    {
        Newtarget = AirstrikeSpawner.FindClosedTarget(player, 50);
        
        if (Newtarget == null)
        {
            // The second null check only changes the result if this request calls SetTarget before
            // returning.
            EventManager.RequestTarget(SetTarget);
        }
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
        // OnEnable copies Speed into startSpeed, so restoring it here keeps a doubled speed from
        // becoming the next base speed.
        Speed = startSpeed;
        base.SelfDestruct();
    }

}
