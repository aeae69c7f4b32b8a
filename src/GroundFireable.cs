/*
 * Makes a Fireable fire on its own. Start adds a child trigger sphere with the weapon's range
 * radius on the PlayerTriggers layer, plus an EnemyDetection whose FireOnEnemy event drives
 * AutomaticFireOnTarget. Each fire command also turns every gun toward the target's world yaw.
 * Projectiles come from the EventManager spawner, with the base class's layer applied.
 */
using UnityEngine;

public class GroundFireable : Fireable
{
    protected override void Start()
    {
        base.Start();

        var go = new GameObject();
        go.transform.parent = transform;
        go.transform.localPosition = Vector3.zero;
        go.transform.localEulerAngles = Vector3.zero;
        go.layer = LayerMask.NameToLayer("PlayerTriggers");
        go.name = "EnemyDetection" + SlotType;
        var sc = go.AddComponent<SphereCollider>();
        // The detection sphere matches the weapon's range, so targets are only reported once they
        // can be reached.
        sc.radius = range;
        sc.isTrigger = true;
        EnemyDetection cd = go.AddComponent<EnemyDetection>();
        cd.FireOnEnemy.AddListener(AutomaticFireOnTarget);
    }

    void OnDisable()
    {
        EnemyDetection cd = GetComponentInChildren<EnemyDetection>();
        cd.FireOnEnemy.RemoveListener(AutomaticFireOnTarget);
    }


    void AutomaticFireOnTarget(Transform target)
    {
        if (target != null)
        {
            OnFireCommand(target.position, target);
        }
    }

    protected override void OnFireCommand(Vector3 targetPosition, Transform target = null, bool noSpread = false)
    {
        // noSpread is forced to false, whatever the caller passes.
        base.OnFireCommand(targetPosition, target, false);
        // Only yaw is used: for a target due east of this object, LookRotation gives a y of 90,
        // and each Gun's Rotate then applies its own limits.
        var angle = Quaternion.LookRotation(targetPosition - transform.position).eulerAngles.y;

        for (int i = 0; i < Guns.Count; i++)
        {
            Guns[i].Rotate(angle);
        }
    }

    protected override GameObject SpawnProjectile()
    {
        var projectile = EventManager.RequestSpawnProjectile(shell);
        SetLayer(projectile);
        return projectile;
    }
}
