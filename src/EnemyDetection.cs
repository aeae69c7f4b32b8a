/*
 * Picks a target from the objects inside a trigger. Roots with Health are listed as they enter. A
 * coroutine runs every 0.5 s, sorts them by current health and drops dead ones from the front. It
 * then raises FireOnEnemy with the weakest living root, or with null.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EnemyDetection : MonoBehaviour
{

    Transform curTarget;
    List<Target> targets = new List<Target>();

    //Event raised with the current target to fire on, or null when there is none
    public FireEvent FireOnEnemy = new FireEvent();

    public void OnTriggerEnter(Collider other)
    {
        Target target = new Target(other.transform.root);
        // A root without Health cannot be damaged, so it is no target.
        if (target.Health == null) { return; }
        // Each entering collider adds an entry, so a root with several colliders is listed once
        // per collider; each exit removes one entry.
        targets.Add(target);
        
        // Started only on the move from empty to one entry, so just one loop runs at a time.
        if (targets.Count == 1) { StartCoroutine("LoopThroughTargets"); }

    }

    public void OnTriggerExit(Collider other)
    {
        targets.Remove(targets.Find(x => x.Enemy == other.transform.root));

        // Stopping by name matches the string-based start, which is why the coroutine is named
        // rather than held.
        if (targets.Count == 0) { StopCoroutine("LoopThroughTargets"); }

        if (curTarget == other.transform.root)
        {
            curTarget = null;
            if (FireOnEnemy != null) { FireOnEnemy.Invoke(null); }
        }
    }

    IEnumerator LoopThroughTargets()
    {
        while (targets.Count > 0)
        {
            if (targets.Count > 1)
            {
                targets.Sort(delegate(Target x, Target y)
                {
                    // An ascending sort puts the lowest current health first.
                    return x.Health.CurrentHealth.CompareTo(y.Health.CurrentHealth);
                });

                // Dead entries are pruned only when there are two or more; a single dead entry is
                // skipped by the check below, which reports null.
                while (targets.Count > 0 && !targets[0].Health.IsAlive()) { targets.RemoveAt(0); }
            }

            curTarget = targets.Count > 0 && targets[0].Health.IsAlive() ? targets[0].Enemy : null;
            if (FireOnEnemy != null) { FireOnEnemy.Invoke(curTarget); }

            yield return new WaitForSeconds(0.5f);
        }
        yield return null;
    }

    private class Target
    {
        public Transform Enemy;
        public Health Health;

        public Target(Transform t)
        {
            Enemy = t;
            Health = t.GetComponent<Health>();
        }
    }

    public class FireEvent : UnityEngine.Events.UnityEvent<Transform>
    {

    }

}
