/*
 * An enemy weapon group that fires when its BehaviorEventListener raises OnShipAttack. It aims at
 * the target, or at a predicted position when the target is the player. Difficulty is the higher
 * of the scene setting and any earlier SetDifficulty value. Hard and Veteran subscribe to player
 * registration to track the player. Combined queries for lock, rotation and line of fire across
 * all guns serve behavior tasks.
 */
using UnityEngine;
using WelbeVel.Utility;

public class EnemyFireable : Fireable 
{
    public BehaviorEventListener BehaviorAgent;
    private DifficultyType difficulty;

    Player player ;
    float projectTime = -(10);
    Vector3 projectedPosition = Vector3.zero;

    void OnEnable()
    {
        if (!BehaviorAgent)
        { BehaviorAgent = GetComponentInChildren<BehaviorEventListener>(); }

        if (BehaviorAgent != null)
        { BehaviorAgent.OnShipAttack += FireCommand; }
        else { Debug.LogError("Behaviour agent cannot be found!"); }

        // The comparison uses the enum's order, so the difficulty can only rise; SetDifficulty
        // before enabling sets a floor.
        DifficultyType difficultyType = (DifficultyType)(WelbeVel.Singleton<LoadInScenes>.Instance.Difficulty);
        if (difficultyType > this.difficulty)
        {
            this.difficulty = difficultyType;
        }

        // Only Hard and Veteran follow player registration; other levels find the player by tag
        // when they first predict.
        switch (this.difficulty)
        {
            case DifficultyType.Hard:
            case DifficultyType.Veteran:
                EventManager.OnRegisterPlayer += EventManager_OnRegisterPlayer;
                break;
        }
    }

    void OnDisable()
    {
       BehaviorAgent.OnShipAttack -= FireCommand;

        switch (this.difficulty)
        {
            case DifficultyType.Hard:
            case DifficultyType.Veteran:
                EventManager.OnRegisterPlayer -= EventManager_OnRegisterPlayer;
                break;
        }
        
    }

    public void SetDifficulty(DifficultyType type)
    {
        this.difficulty = type;
    }

    protected override void Start()
    {
        base.Start();
    }

    void EventManager_OnRegisterPlayer(Transform item)
    {
        this.player = item.GetComponent<Player>();
    }

    protected override GameObject SpawnProjectile()
    {
        GameObject go = EventManager.RequestSpawnProjectile(shell);
        SetLayer(go);
        return go;
    }

    protected override void SetLayer(GameObject go)
    {
        UtilityFunctions.SetLayerRecursively(go, LayerMask.NameToLayer("EnemyFire"));
    }

    void FireCommand(Transform target)
    {
        // Only targets tagged Player get a prediction; everything else is aimed at where it
        // stands.
        Vector3 projectedLocation = target.CompareTag("Player") ? GetProjectedPosition(this.difficulty) : target.position;
        // A zero prediction (none made yet) falls back to the target's own position.
        OnFireCommand(projectedLocation != Vector3.zero ? projectedLocation : target.position);
    }

    Vector3 GetProjectedPosition(DifficultyType type)
    {
      
        // Easy never predicts; it returns the stored position, which stays zero, so FireCommand
        // falls back to the target's position.
        if (type == DifficultyType.Easy || this.projectTime + 1 > Time.time)
        {
            return this.projectedPosition;
        }

        if (player == null)
        {
            // A fallback for when no registration event has been received.
            GameObject playerObject = GameObject.FindGameObjectWithTag("Player");
            if (playerObject != null) { player = playerObject.GetComponent<Player>(); }
        }

        if (player == null)
        {
            // we dont have no player yo
            return this.projectedPosition;
        }
      
        // The lead follows the player's facing rather than its velocity, so its length is
        // timeToReach × 1.5 units. Example: at 300 units, 300 / 150 = 2 s, so the aim point is 3
        // units ahead of the player.
        Vector3 dir = player.transform.forward;
        float dist = Vector3.Distance(player.transform.position, transform.position);
        float projSpeed = 150f; // current projectile speed

        float timeToReach = dist / projSpeed;

        // see how long the projectile would need to travel target distance, then take some amount of that for more accurate fire
        this.projectedPosition = player.transform.position + (timeToReach * 1.5f * dir);

        return this.projectedPosition;
    }

    protected override void OnFireCommand(Vector3 targetPosition, Transform target  = null, bool noSpread  = false)
    {
        // The base fires with only the position, so target and noSpread are dropped here.
        base.OnFireCommand(targetPosition);

        // Only the yaw toward the aim point is used to turn the guns.
        float angle = Quaternion.LookRotation(targetPosition - transform.position).eulerAngles.y;

        for (int i = 0; i < Guns.Count; i++)
        {
            Guns[i].Rotate(angle);
        }
    }

    /// <summary>
    /// Every gun is asked to lock, with no early exit, so all keep turning. The result is true only
    /// if each reports a lock, and true for an empty gun list.
    /// </summary>
    public bool LockOnTarget(Transform target)
    {
        bool test = true;
        for (int i = 0; i < Guns.Count; i++)
        {
            bool test2 = Guns[i].LockOnTarget(target);
            if (!test2)
            {
                test = false;
            }
        }

        return test;
    }

    /// <summary>
    /// Turns each gun to the given rotation; true only when every gun reports success.
    /// </summary>
    public bool SetGunRotation(Quaternion rotation , bool localRotation=false)
    {
        bool test = true;
        for (int i = 0; i < Guns.Count; i++)
        {
            bool test2 = Guns[i].Rotate(rotation, localRotation);
            if (!test2)
            {
                test = false;
            }
        }
        return test;
    }

    /// <summary>
    /// Checks each gun against the layer mask; true only if every gun can hit the target.
    /// </summary>
    public bool CanHitTarget(Transform target, LayerMask layerMask)
    {
        bool test = true;
        for (int i = 0; i < Guns.Count; i++)
        {
            bool test2 = Guns[i].CanHitTarget(target, layerMask);
            if (!test2)
            {
                test = false;
            }
        }
        return test;
    }
}
