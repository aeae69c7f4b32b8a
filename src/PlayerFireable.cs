/*
 * Drives a player ship's Fireable in one of two modes. When Controllable, fire input, camera yaw
 * and the current target come from EventManager events. Otherwise Start adds a 250-unit detection
 * sphere, and FixedUpdate turns the guns toward the detected target. FireCommand aims at the
 * target, leading it on Easy difficulty, or raycasts from the camera through the last targeting
 * screen position. Damage pickups raise damage, projectiles go to the PlayerFire layer, and
 * controllable shots are reported through EventManager.GunsFired.
 */
using UnityEngine;
using WelbeVel;
using WelbeVel.Utility;

public class PlayerFireable : Fireable
{
    /// <summary>
    /// Set by target events or by detection; while null, FireCommand aims with a camera raycast
    /// instead.
    /// </summary>
    Transform curTarget;
    DifficultyType difficulty;
    Vector2 screenPos = Vector2.zero;
    bool started;

    void OnEnable()
    {
        // The pickup handler is added on every enable, the first included, and removed on every
        // disable.
        EventManager.OnPickup += EventManager_OnPickup;
        // Start subscribes these the first time; a later enable restores what OnDisable dropped.
        if (started && Controllable)
        {
            EventManager.OnTargetChanged += EventManager_OnTargetChanged;
            EventManager.OnFireInput += FireCommand;
            EventManager.OnCameraYawChanged += EventManager_OnCameraYawChanged;
        }
    }

    protected override void Start()
    {
        base.Start();

        EventManager.RequestTargettingPosition(SetTargettingPosition);

        // OnDisable and OnEnable subscribe based on the value of Controllable at that time, so all
        // must see the same value.
        if (Controllable)
        {
            EventManager.OnTargetChanged += EventManager_OnTargetChanged;
            EventManager.OnFireInput += FireCommand;
            EventManager.OnCameraYawChanged += EventManager_OnCameraYawChanged;
        }
        else
        {
            var go = new GameObject();
            go.transform.parent = transform;
            go.transform.localPosition = Vector3.zero;
            go.transform.localEulerAngles = Vector3.zero;
            go.layer = LayerMask.NameToLayer("EnemyDetection");
            go.name = "EnemyDetection" + SlotType;
            var sc = go.AddComponent<SphereCollider>();
            // Fixed 250-unit radius on the EnemyDetection layer, rather than the weapon's range.
            sc.radius = 250f;
            sc.isTrigger = true;
            EnemyDetection cd = go.AddComponent<EnemyDetection>();
            cd.FireOnEnemy.AddListener(AutomaticFireOnTarget);
        }

        // Read once; a later change of difficulty is not seen by this weapon.
        difficulty = (DifficultyType)Singleton<LoadInScenes>.Instance.Difficulty;
        started = true;
    }

    void OnDisable()
    {
        if(Controllable)
        {
            EventManager.OnTargetChanged -= EventManager_OnTargetChanged;
            EventManager.OnFireInput -= FireCommand;
            EventManager.OnCameraYawChanged -= EventManager_OnCameraYawChanged;
        }
        EventManager.OnPickup -= EventManager_OnPickup;
    }

    void EventManager_OnPickup(PickupType pickup, float value)
    {
        switch (pickup)
        {
            case PickupType.DamageIncrease:
                // Passes damage × value as the increase. Example: 20 × 0.5 gives 10.
                IncreaseDamage(damage * value, 10);
                break;
        }
    }

    void SetTargettingPosition(Vector2 pos)
    {
        screenPos = pos;
    }

    void EventManager_OnTargetChanged(Transform item)
    {
        curTarget = item;
    }

    void EventManager_OnCameraYawChanged(float angle)
    {
        // Every gun gets the same world yaw and applies its own limits.
        for (int i = 0; i < Guns.Count; i++)
        {
            Guns[i].Rotate(angle);
        }
    }

    void FixedUpdate()
    {
        // Only automatic weapons steer here. They keep turning toward the last detected target for
        // as long as it exists, even between shots.
        if(!Controllable && curTarget != null)
        {
            var lookPos = curTarget.position - transform.position;
            var angle = Quaternion.LookRotation(lookPos).eulerAngles.y;
            EventManager_OnCameraYawChanged(angle);
        }
    }

    void AutomaticFireOnTarget(Transform target)
    {
        // A null report clears the target, which stops FixedUpdate's steering.
        curTarget = target;
        if(target != null)
        {
            FireCommand();
        }
    }

    void FireCommand()
    {
        if (curTarget != null)
        {
            var targetPos = curTarget.position;
            if(difficulty == DifficultyType.Easy)
            {
                // Easy leads the target; other difficulties aim at its current position.
                targetPos = GetProjectedPosition();
            }
            // A zero result, as for targets without EnemyTankAI, falls back to the plain position.
            targetPos = targetPos == Vector3.zero ? curTarget.position : targetPos;

            // Aims 1.5 units above the point; the distance argument is not used by FireOnTarget.
            FireOnTarget(targetPos + (Vector3.up * 1.5f), 0, curTarget);
        }
        else
        {
            RaycastHit hit;
            var ray = Camera.main.ScreenPointToRay(screenPos);
            if(Physics.Raycast(ray, out hit, Mathf.Infinity, FireLayer))
            {
                // Only FireLayer colliders count. The collider's parent is passed as the target,
                // so a collider at the hierarchy root gives null.
                FireOnTarget(hit.point, hit.distance, hit.collider.transform.parent);
            }
            else
            {
                // With nothing hit, fires without a target toward a point 1000 units along the
                // camera ray from this weapon.
                OnFireCommand(transform.position + ray.direction * 1000f, null, true);
            }
        }
    }

    void FireOnTarget(Vector3 position, float distance, Transform target)
    {
        OnFireCommand(position, target, true);
    }

    Vector3 GetProjectedPosition()
    {
        var enemyShip = curTarget.GetComponent<EnemyTankAI>();
        if(enemyShip == null)
        {
            return Vector3.zero;
        }
        Vector3 direction = curTarget.transform.forward;
        float distance = Vector3.Distance(curTarget.transform.position, transform.position);

        float speed = 150f;
        // Example: a target 300 units away gives time 2 at the assumed speed of 150, so the aim is
        // 3 units ahead along its forward. The target's real speed is not read.
        float time = distance / speed;
        Vector3 pos = curTarget.transform.position + (time * 1.5f * direction);
        return pos;
    }

    public override void Attack(Vector3 targetPosition, Transform target = null, bool noSpread = false)
    {
        base.Attack(targetPosition, target, noSpread);
    }

    protected override void OnGunFired()
    {
        base.OnGunFired();
        if (Controllable)
        {
            // Only controllable weapons report shots, so automatic fire stays silent here.
            EventManager.GunsFired(afn);
        }
    }

    protected override GameObject SpawnProjectile()
    {
        var projectile = EventManager.RequestSpawnProjectile(shell);
        SetLayer(projectile);
        return projectile;
    }

    protected override void SetLayer(GameObject go)
    {
        // Replaces the base layering: the projectile and its children go to the PlayerFire layer.
        UtilityFunctions.SetLayerRecursively(go, LayerMask.NameToLayer("PlayerFire"), -1);
    }
}
