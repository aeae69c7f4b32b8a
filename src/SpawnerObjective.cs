/*
 * Keeps a weighted population of enemy tanks alive during a mission and raises
 * ClearEnableGameObjectsCondition when it is cleared. Awake picks the spawn interval and weight
 * budget for the difficulty, puts a TriggerObject on every child of SpawnLocationsParent and
 * publishes the target positions as ObjectivePositions. From Start, a timer waits
 * StartSpawningAfter seconds and then repeats. Each pass picks a random enemy type that fits the
 * remaining budget, spawns it at a free location and schedules the next pass after enemySpawnRate.
 * Kills of tracked enemies return their weight; currentWeight and spawnedEnemyData are the state
 * shared by spawning and kill handling.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using BehaviorDesigner.Runtime;

/// <summary>
/// this script is used to spawn enemies throughout missions. its purpose is to clean up and
/// replace EnemySpawnTrigger
/// </summary>
public class SpawnerObjective : MonoBehaviour
{
    /// <summary>
    /// Radius of the trigger added to each spawn point; a point counts as occupied while any
    /// collider is inside it.
    /// </summary>
    const float SPAWN_TRIGGER_RADIUS = 8;
    const string ENEMY_SPAWNER_TAG = "VehicleTrigger";

    /// <summary>
    /// Compared against squared distances, so a spawn point counts as near the player within about
    /// 264.6 units, the square root of 70000.
    /// </summary>
    const float SPAWN_DISTANCE = 70000;

    #region bools
    public bool SpawnNearPlayer;
    public bool SpawnMultipleEnemys;
    public bool CompleteObjectiveOnKillsMade;
    public bool TanksTargetPlayer;
    [Header("Spawn Outside camera settings")]
    public bool SpawnWithoutBeingSeen;
    #endregion

    #region Variables
    [Header("Spawn Settings")]
    public float StartSpawningAfter = 5;
    public bool SpawnOnLocation = true;
    public int SpawnMultipleAmount = 2;
    public int CompleteObjectiveKillAmount = 10;
    public float MinimalSpawnDistance = 75;
    public float MaximumSpawnDistance = 175;

    [Header("Spawn Near Player Settings")]
    public SpawnAroundPlayer SnPlayer;

    [Header("Spawn Amount")]
    public float SpawnRateEasy = 14;
    public float SpawnRateNormal = 10;
    public float SpawnRateHard = 6;

    public int MaxWeightEasy = 10;
    public int MaxWeightNormal = 15;
    public int MaxWeightHard = 20;

    [Header("Objects")]
    public GameObject EnemyTankPrefab;
    public Transform SpawnLocationsParent;
    public Transform EnemyTargetPositionsParent;

    [SerializeField]
    EnemySpawnType[] EnemySpawns;
    [Header("Enemy Settings")]
    public int MaxWeight;

    SpawnLocation[] spawnLocations;
    List<SpawnedEnemyData> spawnedEnemyData = new List<SpawnedEnemyData>(0);
    List<Transform> enemyTargetPositions = new List<Transform>(0);

    Vector3 lastSpawnPos;
    float enemySpawnRate = 0;

    EnemyTankAI prefabAI;

    /// <summary>
    /// Sum of SpawnWeight over the enemies from this spawner that are still alive. Weights are
    /// whole numbers, so the float returns exactly to 0 when all of them are dead.
    /// </summary>
    float currentWeight = 0;
    float lastSpawnTime = 0;

    int HasSpawnedAmount = 0;
    int killCount = 0;

    bool notEnoughSpawns = false;

    [System.Serializable]
    class EnemySpawnType
    {
        public TankType EnemyTankType;
        public AIType aiType;
        [Range(1, 4)] public int SpawnWeight = 1;
    }

    [System.Serializable]
    public class SpawnAroundPlayer
    {
        public float SpawnNearPlayerMin;
        public float SpawnNearPlayerMax;
        public bool SpawnForwardAndBackward;
        public bool SpawnLeftAndRight;
    }

    class SpawnLocation
    {
        public Transform Transform;
        public TriggerObject Trigger;

        public SpawnLocation(Transform _spawnLocation)
        {
            Transform = _spawnLocation;
        }
    }

    class SpawnedEnemyData
    {
        public Transform EnemyTransform;
        public int EnemyWeight;
        public SpawnedEnemyData(Transform _enemyTransform, int _enemyWeight)
        {
            EnemyTransform = _enemyTransform;
            EnemyWeight = _enemyWeight;
        }
    }
    #endregion

    void Awake()
    {
        // A difficulty outside 0 to 2 keeps enemySpawnRate at 0 and MaxWeight at its inspector
        // value.
        switch (LoadInScenes.Instance.Difficulty)
        {
            case 0: // easy
                enemySpawnRate = SpawnRateEasy;
                MaxWeight = MaxWeightEasy;
                break;
            case 1: // normal
                enemySpawnRate = SpawnRateNormal;
                MaxWeight = MaxWeightNormal;
                break;
            case 2: // hard
                enemySpawnRate = SpawnRateHard;
                MaxWeight = MaxWeightHard;
                break;
            default: break;
        }

        // get data from prefab
        prefabAI = EnemyTankPrefab.GetComponent<EnemyTankAI>();

        // add data from scene
        spawnLocations = new SpawnLocation[SpawnLocationsParent.childCount];

        for (int i = 0; i < spawnLocations.Length; i++)
        {
            spawnLocations[i] = new SpawnLocation(SpawnLocationsParent.GetChild(i));
            // AddComponent runs TriggerObject.Awake at once on an active object, so the trigger
            // collider exists before SetRadius is called.
            spawnLocations[i].Trigger = spawnLocations[i].Transform.gameObject.AddComponent<TriggerObject>();
            spawnLocations[i].Trigger.SetRadius(SPAWN_TRIGGER_RADIUS);
            spawnLocations[i].Trigger.SetLayer(LayerMask.NameToLayer(ENEMY_SPAWNER_TAG));
        }

        enemyTargetPositions = new List<Transform>(0);
        for (int i = 0; i < EnemyTargetPositionsParent.childCount; i++)
        {
            enemyTargetPositions.Add(EnemyTargetPositionsParent.GetChild(i));
        }

        // Publishes the target list under ObjectivePositions; GetTargetPlayer later replaces it
        // with the player.
        GlobalVariables.Instance.SetVariable("ObjectivePositions", (SharedTransformList)enemyTargetPositions);
    }

    void OnEnable()
    {
        MissionEvents.OnObjectiveComplete += OnObjectiveComplete;
        EventManager.OnEnemyKilled += OnEnemyKilled;
    }

    void OnDisable()
    {
        MissionEvents.OnObjectiveComplete -= OnObjectiveComplete;
        EventManager.OnEnemyKilled -= OnEnemyKilled;
    }

    void Start()
    {
        StartCoroutine(SpawnTimer(StartSpawningAfter));
    }

    void Update()
    {
        if (TanksTargetPlayer)
        {
            GetTargetPlayer();
        }
    }

    Transform player;
    /// <summary>
    /// Polled every frame while TanksTargetPlayer is set, until the Player global exists. Then the
    /// target list becomes just the player, is republished, and the flag clears so this runs once.
    /// The player field is filled only here, so with TanksTargetPlayer off no spawn point is ever
    /// preferred for being near the player.
    /// </summary>
    void GetTargetPlayer()
    {
        if (enemyTargetPositions.Count > 0)
        {
            enemyTargetPositions.Clear();
        }

        SharedVariable sharedPlayer = GlobalVariables.Instance.GetVariable("Player");

        if (sharedPlayer != null)
        {
            GameObject p = (GameObject)sharedPlayer.GetValue();

            enemyTargetPositions.Add(p.transform);
            GlobalVariables.Instance.SetVariable("ObjectivePositions", (SharedTransformList)enemyTargetPositions);
            TanksTargetPlayer = false;

            player = p.transform;
        }
        else
        {
            player = null;
        }

    }

    void UpdateSpawner()
    {
        int enemySpawnIndex = GetEnemySpawnIndex();

        // When no type fits the budget nothing spawns, but the next pass is still scheduled.
        if (enemySpawnIndex != -1)
        {
            EnemySpawnType spawnType = EnemySpawns[enemySpawnIndex];
            SpawnEnemy(spawnType.EnemyTankType, spawnType.aiType, Mathf.RoundToInt(spawnType.SpawnWeight));
        }

        StartCoroutine(SpawnTimer(enemySpawnRate));
    }

    int GetEnemySpawnIndex()
    {
        // Example: MaxWeight 15 with 12 live weight leaves 3, so types of weight 1 to 3 qualify
        // and one of them is picked with equal chance; weight 4 is skipped.
        float tempMax = MaxWeight - currentWeight;

        List<int> possibleSpawns = new List<int>(0);
        for (int i = 0; i < EnemySpawns.Length; i++)
        {
            if (EnemySpawns[i].SpawnWeight <= tempMax)
            {
                possibleSpawns.Add(i);
            }
        }

        return possibleSpawns.Count == 0 ? -1 : possibleSpawns[Random.Range(0, possibleSpawns.Count)];
    }

    IEnumerator SpawnTimer(float time)
    {
        yield return new WaitForSeconds(time);
        UpdateSpawner();
    }

    List<int> locationOrder = new List<int>();
    List<int> remainingLocations = new List<int>();
    /// <summary>
    /// Splits spawn points into those near the player and the rest, then shuffles each list by
    /// sorting on random keys; without a known player every point counts as near.
    /// </summary>
    void GetRandomSpawnLocationOrder()
    {
        locationOrder.Clear();
        locationOrder.Capacity = spawnLocations.Length;
        remainingLocations.Clear();

        for (int i = 0; i < spawnLocations.Length; i++)
        {
            if (player != null)
            {
                if (Vector3.SqrMagnitude(spawnLocations[i].Transform.position - player.position) < SPAWN_DISTANCE)
                {
                    locationOrder.Add(i);
                }
                else
                {
                    remainingLocations.Add(i);
                }
            }
            else
            {
                locationOrder.Add(i);
            }
        }

        locationOrder = locationOrder.OrderBy(a => Random.Range(0, int.MaxValue)).ToList();
        remainingLocations = remainingLocations.OrderBy(a => Random.Range(0, int.MaxValue)).ToList();
    }

    void SpawnEnemy(TankType type, AIType ai, int weight)
    {
        GetRandomSpawnLocationOrder();

        int index = -1;
        int length;

        length = locationOrder.Count;
        for (int i = 0; i < length; i++)
        {
            if (spawnLocations[locationOrder[i]].Trigger.IsEmpty)
            {
                index = locationOrder[i];
                break;
            }
        }

        // Far points are tried only when every near point is occupied.
        if (index == -1)
        {
            length = remainingLocations.Count;
            for (int i = 0; i < length; i++)
            {
                if (spawnLocations[remainingLocations[i]].Trigger.IsEmpty)
                {
                    index = remainingLocations[i];
                    break;
                }
            }
        }

        // With no free point nothing spawns and no weight is added, so the budget is not used up.
        if (index != -1)
        {
            // The settings are written onto EnemyTankPrefab itself and copied into the clone by
            // Instantiate.
            GameObject obj = EnemyTankPrefab;
            obj.GetComponent<EnemyTankAI>().TankType = type;
            obj.GetComponent<SetAI>().aiType = ai;
            obj.GetComponent<SetAI>().GetPosFromGlobalVar = true;
            obj = Instantiate(obj, spawnLocations[index].Transform.position, Quaternion.identity, transform);

            // Detaching after placement leaves the enemy at the scene root.
            obj.transform.SetParent(null);

            HasSpawnedAmount++;
            currentWeight += weight;
            spawnedEnemyData.Add(new SpawnedEnemyData(obj.transform, weight));
        }
    }

    void OnObjectiveComplete()
    {
        // When an objective completes with no live enemies, the clear event is raised after a
        // one-second DOTween delay.
        if (currentWeight == 0)
        {
            DG.Tweening.DOVirtual.DelayedCall(1f, MissionEvents.ClearEnableGameObjectsCondition);
        }
    }

    /// <summary>
    /// Only enemies spawned here are matched, by transform; other kills change nothing. The kill
    /// amount is tested with equality, so with an amount of 10 it triggers on the tenth kill.
    /// </summary>
    void OnEnemyKilled(Transform enemy)
    {
        for (int i = 0; i < spawnedEnemyData.Count; i++)
        {
            if (spawnedEnemyData[i].EnemyTransform == enemy)
            {
                currentWeight -= spawnedEnemyData[i].EnemyWeight;
                spawnedEnemyData.RemoveAt(i);

                killCount++;

                if (Time.time - lastSpawnTime > enemySpawnRate)
                {
                    lastSpawnTime = Time.time;
                }

                // Reaching zero live weight or the kill amount ends the kill condition right away.
                if ((currentWeight == 0 || killCount == CompleteObjectiveKillAmount) && CompleteObjectiveOnKillsMade)
                {
                    MissionEvents.ClearEnableGameObjectsCondition();
                }

                break;
            }
        }
    }
}
