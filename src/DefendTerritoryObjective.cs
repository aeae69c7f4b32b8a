/*
 * Runs a defend-the-territory objective. Enemies spawn at free spawn points on a timer and within
 * a weight budget, both set by difficulty. The mission fails if any territory trigger stays
 * occupied longer than EnemyOccupyTimelimit. Awake adds trigger components to the children of the
 * three parent transforms. OnEnable and OnDisable connect those triggers and the global events,
 * and Update runs the occupancy timer and the spawning until the objective completes.
 * currentWeight is shared state: SpawnEnemy adds each spawn's weight, OnEnemyKilled removes it,
 * and once the objective is complete reaching zero calls
 * MissionEvents.ClearEnableGameObjectsCondition.
 */
using BehaviorDesigner.Runtime;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DefendTerritoryObjective : MonoBehaviour
{       
    #region "variable declaration"
    #region "Enemy Spawn"
    /// <summary>
    /// SpawnWeight is both the cost counted against MaxWeight and the priority in UpdateSpawns,
    /// which picks the heaviest type that still fits the budget.
    /// </summary>
    [Serializable]
    private class EnemySpawnType
    {
        public TankType EnemyTankType;
        public AIType aiType;
        public bool isMech;
        [Range(0, 4)]
        public int SpawnWeight = 1;
    }

    public GameObject EnemyTankPrefab, EnemyMechPrefab;
    EnemyTankAI prefabAI;
    /// <summary>
    /// A spawn point counts as free only while the trigger of this radius at that point is empty.
    /// </summary>
    const float SPAWN_TRIGGER_RADIUS = 8;
    /// <summary>
    /// These two names are passed to LayerMask.NameToLayer to set the layer of the spawn triggers
    /// and the territory triggers.
    /// </summary>
    const string ENEMY_SPAWNER_TAG = "VehicleTrigger";
    const string ENEMY_DETECTION_TAG = "EnemyDetection";
    /// <summary>
    /// Sum of SpawnWeight over the living enemies listed in spawnedEnemyData.
    /// </summary>
    float currentWeight;
    /// <summary>
    /// Minimum seconds between spawns, so harder difficulties spawn more often.
    /// </summary>
    const float SPAWN_RATE_EASY = 12f;
    const float SPAWN_RATE_NORMAL = 10f;
    const float SPAWN_RATE_HARD = 6f;
    /// <summary>
    /// Caps for currentWeight per difficulty, copied into MaxWeight in Awake.
    /// </summary>
    const int MAX_WEIGHT_EASY = 3;
    const int MAX_WEIGHT_NORMAL = 4;
    const int MAX_WEIGHT_HARD = 5;
    float enemySpawnRate;
    /// <summary>
    /// Starting at 0 means the first spawn waits until Time.time reaches enemySpawnRate, for
    /// example 10 seconds on normal.
    /// </summary>
    float lastSpawnTime = 0;
    public Transform TerritoryTriggersParent;
    TriggerObject[] territoryTriggers;

    public Transform SpawnLocationsParent;
    SpawnPoint[] spawnLocations;
    /// <summary>
    /// Pairs a spawned enemy with its weight so that a kill refunds exactly the weight that spawn
    /// added.
    /// </summary>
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

    List<SpawnedEnemyData> spawnedEnemyData = new List<SpawnedEnemyData>();
    public Transform EnemyTargetPositionsParent;
    List<Transform> enemyTargetPositions = new List<Transform>();

    class SpawnPoint
    {
        public Transform SpawnLocation;
        public TriggerObject SpawnTrigger;

        public SpawnPoint(Transform _spawnLocation)
        {
            SpawnLocation = _spawnLocation;
        }

    }
    #endregion
    /// <summary>
    /// Rebuilt on each SpawnEnemy call from the spawn triggers that are empty at that moment.
    /// </summary>
    List<SpawnPoint> emptySpawnPoints;
    [SerializeField]
    EnemySpawnType[] EnemySpawns;
    /// <summary>
    /// Seconds of continuous occupation allowed before the mission fails.
    /// </summary>
    public float EnemyOccupyTimelimit = 15;
    /// <summary>
    /// Overwritten in Awake for difficulties 0 to 2; any other difficulty keeps the serialized
    /// value.
    /// </summary>
    public int MaxWeight;
    /// <summary>
    /// allOccupyingEnemies records every entry, repeats included, while uniqueOccupyingEnemies
    /// holds each transform once.
    /// </summary>
    List<Transform> allOccupyingEnemies = new List<Transform>(0);
    List<Transform> uniqueOccupyingEnemies = new List<Transform>(0);
    bool territoryOccupied;
    float occupyStartTime;
    bool active;
    bool defendComplete;
    /// <summary>
    /// Fallback texts that Start replaces with localized strings.
    /// </summary>
    string destroyText = "DESTROY";
    string occupyingEnemiesText = "OCCUPYING ENEMIES"; 
    #endregion

    #region "private methods"
    void Awake()
    {
        // A difficulty outside 0 to 2 leaves enemySpawnRate at 0, so the interval check never
        // blocks spawning.
        switch (WelbeVel.Singleton<LoadInScenes>.Instance.Difficulty)
        {
            case 0:
                enemySpawnRate = SPAWN_RATE_EASY;
                MaxWeight = MAX_WEIGHT_EASY;
                break;
            case 1:
                enemySpawnRate = SPAWN_RATE_NORMAL;
                MaxWeight = MAX_WEIGHT_NORMAL;
                break;
            case 2:
                enemySpawnRate = SPAWN_RATE_HARD;
                MaxWeight = MAX_WEIGHT_HARD;
                break;
        }
        // Cached so that SpawnEnemy can set TankType on the prefab before cloning it, and the
        // clone takes that value.
        prefabAI = EnemyTankPrefab.GetComponent<EnemyTankAI>();
        spawnLocations = new SpawnPoint[SpawnLocationsParent.childCount];
        for (int i = 0; i < spawnLocations.Length; i++)
        {
            spawnLocations[i] = new SpawnPoint(SpawnLocationsParent.GetChild(i));
            spawnLocations[i].SpawnTrigger = spawnLocations[i].SpawnLocation.gameObject.AddComponent<TriggerObject>();
            spawnLocations[i].SpawnTrigger.SetRadius(SPAWN_TRIGGER_RADIUS);
            spawnLocations[i].SpawnTrigger.SetLayer(LayerMask.NameToLayer(ENEMY_SPAWNER_TAG));
        }

        territoryTriggers = new TriggerObject[TerritoryTriggersParent.childCount];
        for (int i = 0; i < territoryTriggers.Length; i++)
        {
            territoryTriggers[i] = TerritoryTriggersParent.GetChild(i).gameObject.AddComponent<TriggerObject>();
            territoryTriggers[i].SetLayer(LayerMask.NameToLayer(ENEMY_DETECTION_TAG));
        }

        // The list is published below as the global variable "ObjectivePositions", in the form of
        // a SharedTransformList for behaviour trees.
        enemyTargetPositions = new List<Transform>(0);
        for (int i = 0; i < EnemyTargetPositionsParent.childCount; i++)
        {
            enemyTargetPositions.Add(EnemyTargetPositionsParent.GetChild(i));
        }

        GlobalVariables.Instance.SetVariable("ObjectivePositions", (SharedVariable)(SharedTransformList)enemyTargetPositions);
        active = true;
    }

    void OnEnable()
    {
        MissionEvents.OnObjectiveComplete += OnObjectiveComplete;
        currentWeight = 0;
        EventManager.OnEnemyKilled += new EventManager.GenericDelegate<Transform>(OnEnemyKilled);
        for (int i = 0; i < spawnLocations.Length; i++)
        {
            // When a spawn point empties, a spawn is tried at once instead of waiting for the next
            // Update.
            spawnLocations[i].SpawnTrigger.OnTriggerEmptyEvent += UpdateSpawns;
        }

        for (int i = 0; i < territoryTriggers.Length; i++)
        {
            // Both entering and emptying re-check whether any territory trigger is occupied, which
            // starts or stops the timer.
            territoryTriggers[i].OnTriggerEnterEvent += CheckTerritory;
            territoryTriggers[i].OnTriggerEmptyEvent += CheckTerritory;
            territoryTriggers[i].OnTransformEnterEvent += EnterTransform;
            territoryTriggers[i].OnTriggerExitEvent += ExitTrigger;
        }
        // With lastSpawnTime still 0, this call spawns only if enemySpawnRate seconds have already
        // passed.
        UpdateSpawns();
    }


    void OnDisable()
    {
        MissionEvents.OnObjectiveComplete -= OnObjectiveComplete;
        // Removing a newly built delegate works because delegate equality compares the target and
        // the method, not the instance.
        EventManager.OnEnemyKilled -= new EventManager.GenericDelegate<Transform>(OnEnemyKilled);
        for (int i = 0; i < spawnLocations.Length; i++)
        {
            spawnLocations[i].SpawnTrigger.OnTriggerEmptyEvent -= UpdateSpawns;
        }

        for (int i = 0; i < territoryTriggers.Length; i++)
        {
            territoryTriggers[i].OnTriggerEnterEvent -= CheckTerritory;
            territoryTriggers[i].OnTriggerEmptyEvent -= CheckTerritory;
            territoryTriggers[i].OnTransformEnterEvent -= EnterTransform;
            territoryTriggers[i].OnTriggerExitEvent -= ExitTrigger;
        }
    }
    void Start()
    {
        destroyText = I2.Loc.ScriptLocalization.Get("Objectives/Destroy Text");
        occupyingEnemiesText = I2.Loc.ScriptLocalization.Get("Objectives/Occupying Enemies Text");
    }

    void Update()
    {
        if (!active) return;
        if (!defendComplete)
        {
            UpdateTerritory();
            UpdateSpawns();
        }

    }
    /// <summary>
    /// Stops the timer and further spawning. If no spawned weight remains, the enable-objects
    /// condition clears after a 1 second DOTween delay; otherwise OnEnemyKilled clears it when the
    /// last spawned enemy dies.
    /// </summary>
    void OnObjectiveComplete()
    {
        defendComplete = true;
        ExitTerritory();
        if (currentWeight == 0)
        {
            DG.Tweening.DOVirtual.DelayedCall(1, MissionEvents.ClearEnableGameObjectsCondition);
        }
    }
    /// <summary>
    /// Only enemies listed in spawnedEnemyData change the budget; other kills are ignored.
    /// </summary>
    void OnEnemyKilled(Transform enemy)
    {
        for (int i = 0; i < spawnedEnemyData.Count; i++)
        {
            if (spawnedEnemyData[i].EnemyTransform == enemy)
            {
                currentWeight -= spawnedEnemyData[i].EnemyWeight;
                spawnedEnemyData.RemoveAt(i);
                // If the interval had already run out, it restarts from the kill, so the
                // replacement waits a full interval. With a rate of 10, a last spawn at 0 and a
                // kill at 15, lastSpawnTime becomes 15 and the next spawn comes at 25. A kill at 5
                // leaves the next spawn at 10.
                if (Time.time - lastSpawnTime > enemySpawnRate)
                {
                    lastSpawnTime = Time.time;
                }
                if (defendComplete && currentWeight == 0)
                {
                    MissionEvents.ClearEnableGameObjectsCondition();
                }
                return;
            }
        }
    }
    void CheckTerritory()
    {
        if (defendComplete) return;
        bool anyTriggerOccupied = false;
        // The territory is occupied while at least one trigger is not empty.
        for (int i = 0; i < territoryTriggers.Length; i++)
        {
            if (!territoryTriggers[i].IsEmpty)
            {
                anyTriggerOccupied = true;
            }
        }

        if (anyTriggerOccupied && !territoryOccupied)
        {
            EnterTerritory();
        }
        else if (!anyTriggerOccupied && territoryOccupied)
        {
            ExitTerritory();
        }

        // The timer display refreshes right away, not only on the next Update.
        UpdateTerritory();
    }
    void EnterTerritory()
    {
        occupyStartTime = Time.time;
        territoryOccupied = true;
    }

    void ExitTerritory()
    {
        // Leaving the territory hides the countdown; a later entry restarts it from zero through
        // EnterTerritory.
        EventManager.HideObjectiveTimeLimit();
        territoryOccupied = false;
    }

    void UpdateTerritory()
    {
        if (defendComplete || !active) return;
        if (territoryOccupied)
        {
            // With a limit of 15 and an entry at 100, the mission fails once Time.time passes 115.
            // At 106 the countdown shows 9 seconds left.
            if (Time.time - occupyStartTime > EnemyOccupyTimelimit)
            {
                MissionEvents.ExternalFailMission();
                // Clearing active stops all further Update work, so the failure is raised once.
                active = false;
            }
            else
            {
                EventManager.SetObjectiveTimeLimit(EnemyOccupyTimelimit, EnemyOccupyTimelimit - (Time.time - occupyStartTime), destroyText + " " + uniqueOccupyingEnemies.Count + "/" + uniqueOccupyingEnemies.Count + " " + occupyingEnemiesText);
            }   
        }
    }

    /// <summary>
    /// Of the types whose SpawnWeight fits the remaining budget MaxWeight - currentWeight, only
    /// those sharing the highest weight are kept. With MaxWeight 4, currentWeight 2 and weights {1,
    /// 2, 3}, the budget is 2, so only the weight-2 types are candidates. A weight of 0 never sets
    /// anySpawnsFound, so such types never spawn.
    /// </summary>
    void UpdateSpawns()
    {
        if (defendComplete) return;
        if (currentWeight >= MaxWeight) return;
        if (Time.time - lastSpawnTime < enemySpawnRate) return;

        int currentHighestWeight = 0;
        List<int> acceptableEnemyIndexes = new List<int>(0);
        bool anySpawnsFound = false;
        for (int i = 0; i < EnemySpawns.Length; i++)
        {
            if (currentHighestWeight == EnemySpawns[i].SpawnWeight && EnemySpawns[i].SpawnWeight <= MaxWeight - currentWeight)
            {
                acceptableEnemyIndexes.Add(i);
            }
            else if (currentHighestWeight < EnemySpawns[i].SpawnWeight && EnemySpawns[i].SpawnWeight <= MaxWeight - currentWeight)
            {
                acceptableEnemyIndexes = new List<int>(0);
                currentHighestWeight = EnemySpawns[i].SpawnWeight;
                acceptableEnemyIndexes.Add(i);
                anySpawnsFound = true;
            }
        }
        if (anySpawnsFound)
        {
            if (SpawnEnemy(acceptableEnemyIndexes))
            {
                // SpawnEnemy has just set lastSpawnTime to now, so with a positive enemySpawnRate
                // this call stops at the interval check.
                UpdateSpawns();
            }
        }
    }
    void EnterTransform(Transform transform)
    {
        allOccupyingEnemies.Add(transform);
        if (!uniqueOccupyingEnemies.Contains(transform))
        {
            uniqueOccupyingEnemies.Add(transform);
        }
    }

    /// <summary>
    /// Triggered on any exit. It drops occupants that were destroyed (Unity null) or whose Health
    /// is not alive, from both lists. It runs backwards so RemoveAt does not skip entries.
    /// </summary>
    void ExitTrigger()
    {
        for (int i = (uniqueOccupyingEnemies.Count - 1); i >= 0; i--)
        {
            if (uniqueOccupyingEnemies[i] == null)
            {
                allOccupyingEnemies.RemoveAll(x => uniqueOccupyingEnemies[i] == x);
                uniqueOccupyingEnemies.RemoveAt(i);
            }
            else
            {
                Health health = uniqueOccupyingEnemies[i].GetComponent<Health>();
                if (health != null && !health.IsAlive())
                {
                    allOccupyingEnemies.RemoveAll(x => uniqueOccupyingEnemies[i] == x);
                    uniqueOccupyingEnemies.RemoveAt(i);
                }
            }
        }
    }

    /// <summary>
    /// Returns false when no spawn trigger is empty. Otherwise it picks a random free point and a
    /// random type among the tied candidates.
    /// </summary>
    bool SpawnEnemy(List<int> enemyIndexes)
    {
        emptySpawnPoints = new List<SpawnPoint>();
        for (int i = 0; i < spawnLocations.Length; i++)
        {
            if (spawnLocations[i].SpawnTrigger.IsEmpty)
            {
                emptySpawnPoints.Add(spawnLocations[i]);
            }
        }
        if (emptySpawnPoints.Count == 0)
        {
            return false;
        }

        int spawnIndex = UnityEngine.Random.Range(0, emptySpawnPoints.Count);
        int enemyIndex= UnityEngine.Random.Range(0, enemyIndexes.Count);
        GameObject temp;
        if (EnemySpawns[enemyIndexes[enemyIndex]].isMech)
        {
            EnemyMechPrefab.GetComponent<EnemyMechAI>().TankType = EnemySpawns[enemyIndexes[enemyIndex]].EnemyTankType;
            // Spawned under the spawn point at its pose and then unparented below, so the enemy
            // does not follow the point.
            temp = Instantiate(EnemyMechPrefab, emptySpawnPoints[spawnIndex].SpawnLocation.position, emptySpawnPoints[spawnIndex].SpawnLocation.rotation, emptySpawnPoints[spawnIndex].SpawnLocation);
        }
        else
        {
            prefabAI.TankType = EnemySpawns[enemyIndexes[enemyIndex]].EnemyTankType;
            temp = Instantiate(EnemyTankPrefab, emptySpawnPoints[spawnIndex].SpawnLocation.position, emptySpawnPoints[spawnIndex].SpawnLocation.rotation, emptySpawnPoints[spawnIndex].SpawnLocation);
        }
        temp.transform.SetParent(null);
        spawnedEnemyData.Add(new SpawnedEnemyData(temp.transform, EnemySpawns[enemyIndexes[enemyIndex]].SpawnWeight));
        currentWeight += EnemySpawns[enemyIndexes[enemyIndex]].SpawnWeight;

        // Marks the point as taken at once, so another spawn before the trigger registers the
        // enemy cannot use it.
        emptySpawnPoints[spawnIndex].SpawnTrigger.IsEmpty = false;

        temp.GetComponent<SetAI>().aiType = EnemySpawns[enemyIndexes[enemyIndex]].aiType;

        StartCoroutine(OverrideEnemySpeed(temp));
        lastSpawnTime = Time.time;
        return true;
    }
    /// <summary>
    /// Waits one frame, then sets speed 0 through SetVehicleStats on spawns that have no
    /// EnemyMechAI.
    /// </summary>
    private IEnumerator OverrideEnemySpeed(GameObject spawn)
    {
        yield return null;
        if (spawn.GetComponent<EnemyMechAI>() == null)
        {
            spawn.GetComponent<SetVehicleStats>().PassVehicleSpeed(0);
        }
    }
    #endregion
}
