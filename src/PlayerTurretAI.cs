using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using UnityEngine;

/// <summary>
/// Picks the target of a special turret: the nearest live enemy within Range, from the "Enemy"
/// list that GameManager keeps in the global variables, or null.
/// </summary>
public class PlayerTurretAI : MonoBehaviour
{
    public float Range = 250f;

    public Transform GetTarget()
    {
        SharedGameObjectList enemies = GlobalVariables.Instance.GetVariable("Enemy") as SharedGameObjectList;
        if (enemies == null || enemies.Value == null)
            return null;

        Transform target = null;
        float best = Range * Range;
        List<GameObject> list = enemies.Value;
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i] == null)
                continue;

            Health health = list[i].GetComponent<Health>();
            if (health == null || !health.IsAlive())
                continue;

            float dist = (list[i].transform.position - transform.position).sqrMagnitude;
            if (dist <= best)
            {
                best = dist;
                target = list[i].transform;
            }
        }

        return target;
    }
}
