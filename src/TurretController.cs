/*
 * Drives a player special turret. It aims at whatever a PlayerTurretAI returns, fires only during
 * a timed activation window, and then cools down. The EventManager.OnSpecialTurretFire event
 * starts the window; the turret subscribes to it while enabled. Update measures the window and the
 * cooldown against Time.time and reports progress and availability back through EventManager.
 * While firing, CanFire limits shots to one per fireRate seconds and checks that the target lies
 * in front before passing it to OnFireCommand. Attack spawns projectiles or deals damage directly.
 * Rocket types and the second grenade launcher stagger their shots through the FireBarrage
 * coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BehaviorDesigner.Runtime.Tasks;
using EVP;
using UnityEngine;
using UnityEngine.Serialization;
using WelbeVel.Utility;
using Random = UnityEngine.Random;

/// <summary>
/// The type sets the barrage timing in Start. It also decides which Transform Attack passes to
/// SetProjectile: rockets pass the target, the other types pass the fire point.
/// </summary>
public enum TurretType
{
    MachineGun_1,
    MachineGun_2,
    GrenadeLauncher_1,
    GrenadeLauncher_2,
    HomingRocket_1,
    HomingRocket_2,
}

public class TurretController : Fireable
{
    /// <summary>
    /// TurretYaxis turns the turret left and right, and TurretXaxis tilts it up and down. Update
    /// clears the other Euler components after each slerp, so each pivot turns about one axis.
    /// CanFire draws debug rays from TurretFirePoints.
    /// </summary>
    [Serializable]
    public class TurretMovement
    {
        public Transform[] TurretFirePoints;
        public Transform TurretXaxis;
        public Transform TurretYaxis;
    }


    [Header("Rotation Values")]
    public float RotateSpeed;
    public float ClampXmin;
    public float ClampXmax = 180;
    public float ClampYmax = 360;
    public float ClampYmin;

    [Header("Turret")]
    public TurretMovement Turret;

    /// <summary>
    /// Start reads CoolDown, Duration and the fire rate from this without a null check. When
    /// DlcMech is false, it must be assigned before Start runs.
    /// </summary>
    public SpecialGun SpecialGun { get; set; }


    /// <summary>
    /// When set, Start replaces SpecialGun with the SpecialGuns entry whose ID is "SpecialC2" and
    /// sets range to 250 and damage from that entry.
    /// </summary>
    public bool DlcMech;

    private PlayerTurretAI turretAI;
    private float fireRate;
    public TurretType TurretType;
    private float lastFireTime;

    private float barrageDelay;

    private bool firesBarrage;

    /// <summary>
    /// cooldownTime and durationTime are lengths in seconds. currentCooldown and currentDuration
    /// hold the Time.time at which each phase began, not the time remaining.
    /// </summary>
    private float cooldownTime;
    private float durationTime;

    private float currentCooldown;
    private float currentDuration;

    /// <summary>
    /// The turret cycles through three states. It is ready when turretReady is true and it is not
    /// firing. OnSpecialTurretFire switches it to firing. When durationTime runs out it is cooling
    /// down, with both flags false. When cooldownTime runs out it is ready again.
    /// </summary>
    private bool turretReady;
    private bool turretFiring;

    private Transform currentSelectedTarget;
    /// <summary>
    /// Update compares this with the previous frame's value, so SpecialTurretInRange is raised only
    /// when a target appears or is lost.
    /// </summary>
    private bool HasTarget;

    protected override void Awake()
    {
        base.Awake();
        // Update calls turretAI every frame without a null check, so a PlayerTurretAI must sit on
        // the same GameObject.
        turretAI = GetComponent<PlayerTurretAI>();
    }

    Quaternion TargetRotation;
    ShipStats shipstats;

    protected override void Start()
    {
        lastFireTime = Time.time;//If time > successful fire time, it'll sometimes shoot on first frame. 
        //if the delay between  level load and first frame > fireRate. True on slow systems!

        base.Start();

        // Turns off CanPitch on each gun in the inherited Guns list.
        foreach (var gun in Guns)
        {
            gun.CanPitch = false;
        }

        if (DlcMech)
        {
            SpecialGun = Database.Instance.SpecialGuns.Find(a => a.ID == "SpecialC2");
            range = 250f;
            damage = SpecialGun.CalculateDamage();
            fireRate = SpecialGun.CalculateFireRate();
        }

        // These lines run after the DlcMech branch, so the cooldown, duration and final fireRate
        // always come from whichever SpecialGun is set at this point.
        cooldownTime = SpecialGun.CoolDown;
        durationTime = SpecialGun.Duration;
        fireRate = SpecialGun.CalculateFireRate();

        // The turret starts in the ready state, so its availability is announced right away.
        EventManager.SpecialTurretAvailable(TurretType);

        turretReady = true;
        turretFiring = false;

        // Only these three types set firesBarrage. barrageDelay is the gap in seconds between
        // shots from one gun's fire positions. With 4 fire positions and a delay of 0.2, rockets
        // leave at 0, 0.2, 0.4 and 0.6 seconds.
        if (TurretType == TurretType.HomingRocket_1 || TurretType == TurretType.HomingRocket_2)
        {
            firesBarrage = true;
            barrageDelay = .2f;
        }
        else if (TurretType == TurretType.GrenadeLauncher_2)
        {
            firesBarrage = true;
            barrageDelay = .5f;
        }
    }

    private void OnEnable()
    {
        // The subscription follows the enabled state, so a disabled turret ignores fire requests.
        EventManager.OnSpecialTurretFire += OnSpecialTurretFire;
    }

    private void OnDisable()
    {
        EventManager.OnSpecialTurretFire -= OnSpecialTurretFire;
    }


    // Update is called once per frame
    void Update()
    {
        currentSelectedTarget = turretAI.GetTarget();
        var hadTarget = HasTarget;
        HasTarget = currentSelectedTarget != null;

        if (hadTarget != HasTarget)
        {
            EventManager.SpecialTurretInRange(HasTarget);
        }

        if (HasTarget)
        {

            // Both pivots slerp toward one LookRotation and then keep only their own axis. The
            // slerp factor is RotateSpeed times deltaTime: RotateSpeed 5 at 60 fps closes about 8
            // percent of the remaining angle each frame.
            TargetRotation = Quaternion.LookRotation(currentSelectedTarget.transform.position - transform.position, Vector3.up);

            Turret.TurretYaxis.rotation = Quaternion.Slerp(Turret.TurretYaxis.rotation, TargetRotation, RotateSpeed * Time.deltaTime);
            Turret.TurretYaxis.localEulerAngles = new Vector3(0, Turret.TurretYaxis.localEulerAngles.y, 0);

            Turret.TurretXaxis.rotation = Quaternion.Slerp(Turret.TurretXaxis.rotation, TargetRotation, RotateSpeed * Time.deltaTime);
            Turret.TurretXaxis.localEulerAngles = new Vector3(Turret.TurretXaxis.localEulerAngles.x, 0, 0);

        }
        else
        {
            // Without a target, both pivots ease back to a zero local rotation at the same rate.
            Turret.TurretYaxis.localRotation = Quaternion.Slerp(Turret.TurretYaxis.localRotation, Quaternion.Euler(0, 0, 0), RotateSpeed * Time.deltaTime);
            Turret.TurretXaxis.localRotation = Quaternion.Slerp(Turret.TurretXaxis.localRotation, Quaternion.Euler(0, 0, 0), RotateSpeed * Time.deltaTime);

        }

        if (turretFiring)
        {
           // For example, with durationTime 5 and activation at time 10, the reported progress at
           // time 12 is (12 - 10) / 5 = 0.4. After time 15, firing ends and the cooldown clock
           // starts.
           if (Time.time - currentDuration > durationTime)
           {
               turretFiring = false;
               currentCooldown = Time.time;
               // The return skips the cooldown report and the shot for this frame.
               return;
           }

            EventManager.UpdateSpecialTurretDuration((Time.time - currentDuration) / durationTime);
            // CanFire is reached only during the firing window. Outside it the turret still turns
            // toward targets but never shoots.
            CanFire();
        }
        else
        {
            // While ready and not firing, nothing is reported, and the turret waits for
            // OnSpecialTurretFire.
            if(!turretReady)
            {
                if(Time.time - currentCooldown > cooldownTime)
                {
                    turretReady = true;
                    EventManager.SpecialTurretAvailable(TurretType);
                    return;
                }
                EventManager.UpdateSpecialTurretCooldown((Time.time - currentCooldown) / cooldownTime);
            }
        }
    }

    private void CanFire()
    {
        // fireRate acts as the minimum gap in seconds between shots. With fireRate 0.25, the
        // turret fires at most four times per second.
        if (Time.time - lastFireTime < fireRate)
        {
            return;
        }

        for (int i = 0; i < Turret.TurretFirePoints.Length; i++)
        {
            Debug.DrawRay(Turret.TurretFirePoints[i].position, Turret.TurretFirePoints[i].TransformDirection(Vector3.forward) * 500, Color.cyan);
        }

        if(currentSelectedTarget == null)
            return;

        // The yaw pivot's forward vector has length 1, so this dot product is how far the target
        // lies in front of the pivot. Any target more than 0.5 units ahead counts as faced,
        // whatever its angle to the side.
        var distToTarget = Vector3.Dot(Turret.TurretYaxis.forward, currentSelectedTarget.position - Turret.TurretYaxis.position);
        if (distToTarget > 0.5f) // Facing target
        {
            // lastFireTime is updated only when a shot is actually issued. A failed facing check
            // therefore retries on the next frame with no extra wait.
            lastFireTime = Time.time;
            OnFireCommand(currentSelectedTarget.position, currentSelectedTarget);
        }
    }

    public override void Attack(Vector3 targetPosition, Transform target = null, bool noSpread = false)
    {
        bool firedShot = false;
        // The damage and its increase are split across the barrels. For example, damage 30 plus an
        // increase of 10 over 4 barrels gives 10 per projectile.
        var dam = (damage + damageIncrease) / barrelAmount;

        for (int i = 0; i < Guns.Count; i++)
        {
            // Guns rejected by CanAttack are skipped entirely, including their Fire call.
            if (!CanAttack(Guns[i]))
            {
                continue;
            }

            // This branch checks the Shell of the inherited gun field. With a shell, projectiles
            // are spawned. Without one, the hit is instant and damages the target's Health
            // directly.
            if (gun.Shell != null)
            {

                if (firesBarrage)
                {
                    // The coroutine staggers the shots, but Attack carries on at once and calls
                    // Guns[i].Fire before the barrage finishes.
                    StartCoroutine(FireBarrage(Guns[i], dam, targetPosition, target, noSpread));
                }
                else
                {
                    for (int j = 0; j < Guns[i].FirePositions.Length; j++)
                    {
                        var proj = SpawnProjectile().GetComponent<Projectile>();
                        proj.transform.position = Guns[i].FirePositions[j].position;
                        // The spread is a fixed offset of one unit upward on the aim point, not a
                        // random one. noSpread removes it.
                        var spreadObj = noSpread ? Vector3.zero : (Vector3.up * 1.0f);

                        // Rockets pass the target Transform and its current position. The other
                        // types pass the fire point and the targetPosition given by the caller.
                        switch(TurretType)
                        {
                            case TurretType.MachineGun_1:
                                proj.SetProjectile(Guns[i].FirePositions[j], targetPosition + spreadObj, dam, useDamageRadius, OnHitEnemy);
                                break;
                            case TurretType.MachineGun_2:
                                proj.SetProjectile(Guns[i].FirePositions[j], targetPosition + spreadObj, dam, useDamageRadius, OnHitEnemy);
                                break;
                            case TurretType.HomingRocket_1:
                                proj.SetProjectile(currentSelectedTarget, currentSelectedTarget.position + spreadObj, dam, useDamageRadius, OnHitEnemy);
                                break;
                            case TurretType.HomingRocket_2:
                                proj.SetProjectile(currentSelectedTarget, currentSelectedTarget.position + spreadObj, dam, useDamageRadius, OnHitEnemy);
                                break;
                            case TurretType.GrenadeLauncher_1:
                                proj.SetProjectile(Guns[i].FirePositions[j], targetPosition + spreadObj, dam, useDamageRadius, OnHitEnemy);
                                break;
                            case TurretType.GrenadeLauncher_2:
                                proj.SetProjectile(Guns[i].FirePositions[j], targetPosition + spreadObj, dam, useDamageRadius, OnHitEnemy);
                                break;
                        }
                    }

                    firedShot = true;

                    if (firedShot)
                    {
                        OnGunFired();
                        PlaySound(1.0f, Random.Range(0.9f, 1.1f));
                    }
                }
            }
            else
            {
                // target may be null. In that case no damage is dealt and only the quieter sound
                // at volume 0.65 plays.
                if (target != null)
                {
                    Health receiver = target.GetComponent<Health>();
                    if(receiver != null)
                    {
                        receiver.Damage(dam);
                    }
                }

                PlaySound(0.65f, Random.Range(0.9f, 1.1f));
            }

            Guns[i].Fire();
        }
    }

    IEnumerator FireBarrage(Gun gun, float dam, Vector3 targetPosition, Transform target = null, bool noSpread = false)
    {
        // Health is read from the target's root object once, when the barrage starts. The loop
        // stops early when that Health is missing or no longer alive, and the remaining fire
        // positions do not fire.
        var targetHealth = currentSelectedTarget.root.GetComponent<Health>();

        for (int i = 0; i < gun.FirePositions.Length; i++)
        {
            if (targetHealth == null || !targetHealth.IsAlive())
                break;

            var proj = SpawnProjectile().GetComponent<Projectile>();
            proj.transform.position = gun.FirePositions[i].position;
            var spreadObj = noSpread ? Vector3.zero : (Vector3.up * 1.0f);

            switch (TurretType)
            {
                case TurretType.MachineGun_1:
                    proj.SetProjectile(gun.FirePositions[i], targetPosition + spreadObj, dam, useDamageRadius, OnHitEnemy);
                    break;
                case TurretType.MachineGun_2:
                    proj.SetProjectile(gun.FirePositions[i], targetPosition + spreadObj, dam, useDamageRadius, OnHitEnemy);
                    break;
                case TurretType.HomingRocket_1:
                    // currentSelectedTarget is read again on each pass and can change between
                    // yields, so later rockets may home on a newer target.
                    proj.SetProjectile(currentSelectedTarget, currentSelectedTarget == null ? targetPosition + spreadObj : currentSelectedTarget.position + spreadObj, dam, useDamageRadius, OnHitEnemy);
                    break;
                case TurretType.HomingRocket_2:
                    proj.SetProjectile(currentSelectedTarget, currentSelectedTarget == null ? targetPosition + spreadObj : currentSelectedTarget.position + spreadObj, dam, useDamageRadius, OnHitEnemy);
                    break;
                case TurretType.GrenadeLauncher_1:
                    proj.SetProjectile(gun.FirePositions[i], targetPosition + spreadObj, dam, useDamageRadius, OnHitEnemy);
                    break;
                case TurretType.GrenadeLauncher_2:
                    proj.SetProjectile(gun.FirePositions[i], targetPosition + spreadObj, dam, useDamageRadius, OnHitEnemy);
                    break;
            }

            OnGunFired();
            PlaySound(1.0f, Random.Range(0.9f, 1.1f));
            // The wait also follows the last shot, so the coroutine ends one barrageDelay after
            // the final projectile.
            yield return new WaitForSeconds(barrageDelay);
        }
    }

    protected override GameObject SpawnProjectile()
    {
        // Projectiles are requested through EventManager using the inherited shell. SetLayer then
        // moves each one and all its children to the PlayerFire layer.
        var o = EventManager.RequestSpawnProjectile(shell);
        SetLayer(o);
        return o;
    }

    protected override void SetLayer(GameObject go)
    {
        go.SetLayerRecursively(LayerMask.NameToLayer("PlayerFire"));
    }

    void OnSpecialTurretFire()
    {
        // Fire requests while firing or cooling down are ignored, so repeated events cannot extend
        // the window.
        if(!turretReady)
        {
            return;
        }
        currentDuration = Time.time;
        // The elapsed time is zero here, so this reports a progress of 0 the moment firing starts.
        EventManager.UpdateSpecialTurretDuration((Time.time - currentDuration) / durationTime);
        turretFiring = true;
        turretReady = false;
    }
}
