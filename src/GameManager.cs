/*
 * Keeps scene-wide rosters of allies, enemies and navigation agents, built from EventManager
 * registration events. After every change, each roster is republished to the BehaviorDesigner
 * global variables "Targets", "Enemy" and "Agents". Handlers are attached in OnEnable and detached
 * in OnDisable, so registrations raised while the component is disabled are not recorded. It also
 * gives tank AIs increasing nav agent priorities, answers random-enemy queries, and spawns a
 * destroyed effect through the pool request when an enemy dies.
 */
using UnityEngine;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Prefab passed to the pool request on every enemy kill.
    /// </summary>
    public GameObject EnemyDestroyedEffect;

    /// <summary>
    /// Next priority for allies; it starts at 1 and rises by one for each ally that has an
    /// EnemyTankAI.
    /// </summary>
    private int allyCounter = 1;

    private int priorityCounter = 11;

    /// <summary>
    /// Ally GameObjects, published as "Targets"; this class adds entries but never removes them.
    /// </summary>
    System.Collections.Generic.List<GameObject> enemyTargetsList = new System.Collections.Generic.List<GameObject>();

    /// <summary>
    /// Enemy GameObjects, published as "Enemy"; entries are never removed here, so destroyed
    /// objects can remain in the list.
    /// </summary>
    System.Collections.Generic.List<GameObject> enemysList = new System.Collections.Generic.List<GameObject>();

    System.Collections.Generic.List<GameObject> navAgentList = new System.Collections.Generic.List<GameObject>();

    private void OnEnable()
    {
        EventManager.OnRegisterPlayer += EventManager_OnRegisterPlayer;
        EventManager.OnRegisterAlly += EventManager_OnRegisterAlly;
        EventManager.OnRegisterNavAgent += EventManager_OnRegisterNavAgent;
        EventManager.OnRegisterEnemy += EventManager_OnRegisterEnemy;
        EventManager.OnEnemyKilled += EventManager_OnEnemyKilled;
        EventManager.OnAgentKilled += EventManager_OnAgentKilled;
        EventManager.OnRequestRandomEnemy += OnRequestRandomEnemy;

        // Each enable restarts enemy priority numbering at 1, replacing the field initializer
        // before any handler can run.
        priorityCounter = 1;
    }

    /// <summary>
    /// First scans for any enemy that is non-null and alive. If one exists, it picks a single
    /// random index and returns that entry only if it is itself alive. Example: with 4 entries
    /// where only index 2 is alive, the result is that enemy with probability 1/4 and null
    /// otherwise. Callers must therefore handle null even while enemies remain.
    /// </summary>
    private Transform OnRequestRandomEnemy(Transform item)
    {
        if (enemysList != null && enemysList.Count > 0)
        {
            bool found = false;     
            for (int i = 0; i < enemysList.Count; i++)
            {
                // The != null check uses Unity's overloaded comparison, so destroyed objects still
                // in the list are skipped; every remaining entry is expected to carry a Health
                // component.
                if (enemysList[i] != null && enemysList[i].GetComponent<Health>().IsAlive())
                {
                    found = true;
                    break;
                }
            }

            if (found)
            {
                int index = UnityEngine.Random.Range(0, enemysList.Count);
                if (enemysList[index] != null && enemysList[index].GetComponent<Health>().IsAlive())
                {
                    return enemysList[index].transform;
                }
            }
        }

        return null;
    }

    private void OnDisable()
    {
        EventManager.OnRegisterPlayer -= EventManager_OnRegisterPlayer;
        EventManager.OnRegisterAlly -= EventManager_OnRegisterAlly;
        EventManager.OnRegisterNavAgent -= EventManager_OnRegisterNavAgent;
        EventManager.OnRegisterEnemy -= EventManager_OnRegisterEnemy;
        EventManager.OnEnemyKilled -= EventManager_OnEnemyKilled;
        EventManager.OnAgentKilled -= EventManager_OnAgentKilled;
        EventManager.OnRequestRandomEnemy -= OnRequestRandomEnemy;
    }

    void Start()
    {
        // Broadcasts the starting accelerometer reading through the Set events rather than the
        // Changed events.
        EventManager.SetXAcceleration(Input.acceleration.x);
        EventManager.SetYAcceleration(Input.acceleration.y);
    }

    private void EventManager_OnRegisterPlayer(Transform item)
    {
    }

    /// <summary>
    /// Allies join the target roster; those with an EnemyTankAI also take the next ally priority,
    /// numbered independently of enemy priorities.
    /// </summary>
    private void EventManager_OnRegisterAlly(Transform item)
    {
        AddEnemyTarget(item.gameObject);

        EnemyTankAI ai = item.GetComponent<EnemyTankAI>();
        if(ai != null)
        {
            ai.SetNavAgentPriority(allyCounter);
            allyCounter++;
        }
    }

    private void AddEnemyTarget(GameObject item)
    {
        if(!enemyTargetsList.Contains(item))         
            enemyTargetsList.Add(item);

        // The whole list is republished on every call, even when the item was already present; the
        // cast relies on SharedGameObjectList's conversion from a List<GameObject>.
        BehaviorDesigner.Runtime.GlobalVariables.Instance.SetVariable("Targets", (BehaviorDesigner.Runtime.SharedGameObjectList)enemyTargetsList);
    }

    private void EventManager_OnRegisterEnemy(Transform item)
    {
        EnemyTankAI ai = item.GetComponent<EnemyTankAI>();
        if(ai != null)
        {
            ai.SetNavAgentPriority(priorityCounter);
            priorityCounter++;
        }

        // The Contains check stops a re-registered enemy from being listed twice, though its
        // priority is still reassigned and the counter still advances.
        if (!enemysList.Contains(item.gameObject))
            enemysList.Add(item.gameObject);

        BehaviorDesigner.Runtime.GlobalVariables.Instance.SetVariable("Enemy", (BehaviorDesigner.Runtime.SharedGameObjectList)enemysList);
    }

    private void EventManager_OnEnemyKilled(Transform item)
    {
        // Relies on a pool subscriber returning an instance, which is then moved to the dead
        // object's position.
        GameObject eff = EventManager.RequestSpawnProjectile(EnemyDestroyedEffect);
        eff.transform.position = item.transform.position;
    }

    private void EventManager_OnRegisterNavAgent(Transform item)
    {
        if(!navAgentList.Contains(item.gameObject))
            navAgentList.Add(item.gameObject);

        BehaviorDesigner.Runtime.GlobalVariables.Instance.SetVariable("Agents", (BehaviorDesigner.Runtime.SharedGameObjectList)navAgentList);
    }

    private void EventManager_OnAgentKilled(Transform item)
    {
        // Removes by the root GameObject, so this matches only agents that were registered through
        // their root Transform; Remove does nothing when the object is absent.
        navAgentList.Remove(item.root.gameObject);

        BehaviorDesigner.Runtime.GlobalVariables.Instance.SetVariable("Agents", (BehaviorDesigner.Runtime.SharedGameObjectList)navAgentList);
    }

}
