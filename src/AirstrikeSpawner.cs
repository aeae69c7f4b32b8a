/*
 * Turns each Airstrike special use reported by EventManager into one aircraft spawned near the
 * main camera and sent at a target. The target comes from the latest target-changed event or, if
 * none, from FindClosedTarget around the registered player. A shot is refused while the target is
 * missing or dead or the cooldown since previousFireTime has not passed, and a refused shot gives
 * one Airstrike back to the Account's count.
 */
using System;
using UnityEngine;

public class AirstrikeSpawner : MonoBehaviour
{
    public GameObject AircraftPrefab;

    /// <summary>
    /// Seconds between shots; the shorter primaryFireCooldown applies instead while
    /// primaryFireAirstrike is true.
    /// </summary>
    private float fireCooldown = 3f;
    private float primaryFireCooldown = 1f;

    private Transform currentTarget;
    private float previousFireTime = 0f;
    private bool primaryFireAirstrike = false;
    public GameObject[] enableOnPrimaryFire;

    protected Transform player;

    void OnEnable()
    {
        EventManager.OnSpecialUsed += new EventManager.GenericDoubleDelegate<SpecialType, int>(EventManager_OnSpecialUsed);
        EventManager.OnTargetChanged += new EventManager.GenericDelegate<Transform>(EventManager_OnTargetChanged);
        EventManager.OnRegisterPlayer += new EventManager.GenericDelegate<Transform>(RegisterPlayer);

        // Starting the clock here refuses a shot within the cooldown of enabling: enabled at 10 s,
        // a request at 12 s fails because 10 + 3 > 12.
        previousFireTime = Time.time;
    }

    protected virtual void RegisterPlayer(Transform trans)
    {
        player = trans;
    }

    void OnDisable()
    {
        EventManager.OnSpecialUsed -= new EventManager.GenericDoubleDelegate<SpecialType, int>(EventManager_OnSpecialUsed);
        EventManager.OnTargetChanged -= new EventManager.GenericDelegate<Transform>(EventManager_OnTargetChanged);
        EventManager.OnRegisterPlayer -= new EventManager.GenericDelegate<Transform>(RegisterPlayer);

        primaryFireAirstrike = false;
    }

    private void EventManager_OnSpecialUsed(SpecialType type, int amount)
    {
        if (type == SpecialType.Airstrike)
        {
            // Only uses reported with an amount of exactly 1 fire.
            if (amount == 1)
            {
                FireAirstrike();
            }
        }
    }

    private void EventManager_OnTargetChanged(Transform target)
    {
        currentTarget = target;
    }

    private void FireAirstrike()
    {
        if (currentTarget == null)
        {
            currentTarget = FindClosedTarget(player);
        }

        if (currentTarget == null || TargetDead(currentTarget) || previousFireTime + (primaryFireAirstrike ? primaryFireCooldown : fireCooldown) > Time.time)
        {
            if (!primaryFireAirstrike)
            {
                // Account lowers the stock before it reports SpecialUsed, so this returns the
                // spent airstrike when nothing fires.
                WelbeVel.Singleton<Account>.Instance.SpecialPowerAmounts[SpecialType.Airstrike]++;
            }

            return;
        }

        if (currentTarget != null)
        {
            previousFireTime = Time.time;
            Transform camTrans = Camera.main.transform;
            // Spawn point: 10 units behind the camera, up to 200 units to either side, and 20
            // units above the camera, facing along the camera's yaw only.
            Vector3 pos = camTrans.position + (-10f * camTrans.forward) + (UnityEngine.Random.Range(-200f, 200f) * camTrans.right);
            Quaternion rot = Quaternion.Euler(0f, camTrans.eulerAngles.y, 0f);

            GameObject go = Instantiate(AircraftPrefab, new Vector3(pos.x, camTrans.position.y + 20f, pos.z), rot);
            // The aircraft's BehaviorTree receives the target through its "Target" variable.
            go.GetComponent<BehaviorDesigner.Runtime.BehaviorTree>().GetVariable("Target").SetValue(currentTarget);
        }
    }

    /// <summary>
    /// A null transform, or one with no Health on itself or a parent, counts as dead.
    /// </summary>
    public static bool TargetDead(Transform trans)
    {
        if (trans != null)
        {
            Health health = trans.GetComponent<Health>();
            if (health == null)
                health = trans.GetComponentInParent<Health>();

            if (health != null)
            {
                return !health.IsAlive();
            }
        }

        return true;
    }

    /// <summary>
    /// Needs a non-null player. Among live non-player Health objects with a collider within radius,
    /// picks the smallest dot product of (player minus collider) with the camera's forward, which
    /// is the one lying farthest ahead along that direction: one 30 units ahead scores -30 and wins
    /// over one 10 units ahead at -10. Returns the Health's transform, or null if none qualify.
    /// </summary>
    public static Transform FindClosedTarget(Transform player, float radius = 50f)
    {
        Transform target = null;
        Collider[] colliders = Physics.OverlapSphere(player.position, radius);
        float dist = float.MaxValue;
        for (int j = 0; j < colliders.Length; j++)
        {
            Health health = colliders[j].GetComponentInParent<Health>();
            if (health != null)
            {
                if (health.IsAlive() && health is PlayerHealth == false)
                {
                    float relDist = Vector3.Dot(player.position - colliders[j].transform.position, Camera.main.transform.rotation * Vector3.forward);
                    if (relDist < dist)
                    {
                        dist = relDist;
                        target = health.transform;
                    }
                }
            }
        }

        return target;
    }
}
