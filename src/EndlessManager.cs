/*
 * Runs endless wave mode. StartWave spends the wave's point budget on Enemies entries to build a
 * timeline queue, and SpawnEnemies spawns its head every 5 seconds at a free spawn point near the
 * player while fewer than five enemies are alive; a kill leaving none alive with an empty queue
 * finishes the wave. LoadNextWave resets the scene, grows the budget through NextWave and starts
 * the next wave. The first player death offers one repair, which restarts the same wave; a later
 * death fails it. Per-wave stats come from GameStats totals and add up in TotalWaveStats.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using WelbeVel.UI;

public class EndlessManager : MonoBehaviour
{
    /// <summary>
    /// Set in OnEnable to the most recently enabled instance.
    /// </summary>
    public static EndlessManager Instance;

    /// <summary>
    /// Radius of the TriggerObject added to each spawn point; SpawnEnemies uses only points whose
    /// trigger reports IsEmpty.
    /// </summary>
    private const float SPAWN_TRIGGER_RADIUS = 8f;
    private const string ENEMY_SPAWNER_TAG = "VehicleTrigger";
    private const string ENEMY_DETECTION_TAG = "EnemyDetection";

    /// <summary>
    /// Enemy Types which are able to spawn.
    /// </summary>
    public EndlessEnemy[] Enemies;

    /// <summary>
    /// All possible spawn locations (transform children of this transform) for the enemies.
    /// </summary>
    public Transform SpawnsParent;

    /// <summary>
    /// All possible spawn locations.
    /// </summary>
    private EnemySpawnLocation[] enemySpawnLocations;

    [Header("Level Stats")]
    /// <summary>
    /// How many points enemies the player can encounter on his first wave.
    /// The higher the value the more enemies will spawn during a single wave.
    /// </summary>
    public float StartWeight;

    /// <summary>
    /// Increasing the point count every wave.
    /// </summary>
    public float WeightIncreasePerLevel;

    /// <summary>
    /// After a few of waves the point count should increase a little bit more.
    /// </summary>
    public float ExponentialWeightIncrease;

    /// <summary>
    /// Each wave adds 1 / (100 / this) to statsModifier, with the integer division done first, so 5
    /// adds 0.05 and 30 adds 1/3. It must lie in 1 to 100: 0 throws DivideByZeroException, and
    /// above 100 the divisor becomes 0 and the step infinite.
    /// </summary>
    public int StatsIncreasePerLevel;

    [Header("Editor Testing")]
    /// <summary>
    /// You can specify a test wave when playing in the editor.
    /// </summary>
    public int TestWave;

    [Header("Resources")]
    public GameObject EnemyTankPrefab;
    public GameObject EnemyMechPrefab;

    [Header("Special Spawns")]
    [Tooltip("A boss will spawn after every X waves")]
    public int BossSpawnInterval;

    /// <summary>
    /// The current points enemies the player can encounter during this wave.
    /// </summary>
    private float curWeight;
    
    /// <summary>
    /// Current per-wave budget growth, itself raised by ExponentialWeightIncrease each wave:
    /// StartWeight 10, increase 2 and exponential 1 give budgets 10, 12, 15, 19.
    /// </summary>
    private float weightIncrease;

    /// <summary>
    /// The current wave.
    /// </summary>
    private int wave;
    
    /// <summary>
    /// Enemies spawned and not yet killed; spawning passes stop once it reaches five.
    /// </summary>
    private int enemyCounter;
    /// <summary>
    /// Multiplier handed to each spawned enemy's SetEnemy; starts at 1 and grows each wave.
    /// </summary>
    private float statsModifier;
    private Player player;

    /// <summary>
    /// Wave number that gets a boss; advanced by BossSpawnInterval when that wave starts.
    /// </summary>
    private int nextBossWave;
    /// <summary>
    /// One repair per run: reset only in Awake, set by the first death or by CheckRevive.
    /// </summary>
    private bool usedRevive = false;

    /// <summary>
    /// Enemies still to spawn this wave, in order; each spawn takes and removes the head.
    /// </summary>
    private List<EndlessEnemy> timeline = new List<EndlessEnemy>();

    public int CurrentWave
    {
        get { return wave; }
    }

    private WaveStats currentWaveStats;
    public WaveStats CurrentWaveStats
    {
        get { return currentWaveStats; }
    }

    private WaveStats totalWaveStats;
    public WaveStats TotalWaveStats
    {
        get { return totalWaveStats; }
    }

    private void OnEnable()
    {
        Instance = this;

        EventManager.OnEnemyKilled += new EventManager.GenericDelegate<Transform>(EventManager_OnEnemyKilled);
        EventManager.OnRegisterPlayer += new EventManager.GenericDelegate<Transform>(EventManager_OnRegisterPlayer);
        EventManager.OnPlayerKilled += new EventManager.Event(EventManager_OnPlayerKilled);

        EventManager.OnWaveClearAnimationFinished += new EventManager.Event(EventManager_OnWaveClearAnimationFinished);
        EventManager.OnWaveFailAnimationFinished += new EventManager.Event(EventManager_OnWaveFailAnimationFinished);

        EventManager.OnEmergencyRepairShip += new EventManager.Event(EventManager_OnEmergencyRepairShip);
    }

    private void OnDisable()
    {
        EventManager.OnEnemyKilled -= new EventManager.GenericDelegate<Transform>(EventManager_OnEnemyKilled);
        EventManager.OnRegisterPlayer -= new EventManager.GenericDelegate<Transform>(EventManager_OnRegisterPlayer);
        EventManager.OnPlayerKilled -= new EventManager.Event(EventManager_OnPlayerKilled);

        EventManager.OnWaveClearAnimationFinished -= new EventManager.Event(EventManager_OnWaveClearAnimationFinished);
        EventManager.OnWaveFailAnimationFinished -= new EventManager.Event(EventManager_OnWaveFailAnimationFinished);

        EventManager.OnEmergencyRepairShip -= new EventManager.Event(EventManager_OnEmergencyRepairShip);
    }

    private void Awake()
    {
        curWeight = StartWeight;
        weightIncrease = WeightIncreasePerLevel;
        statsModifier = 1f;

        if (Application.isEditor)
        {
            wave = TestWave;

            // Applies NextWave's growth TestWave times so the test wave starts with a grown budget
            // and stats modifier.
            for (int j = 0; j < wave; j++)
            {
                curWeight += weightIncrease;
                weightIncrease += ExponentialWeightIncrease;
                statsModifier += 1f / (100 / StatsIncreasePerLevel);
            }
        }
        else
        {
            wave = 1;
        }

        enemyCounter = 0;
        nextBossWave = BossSpawnInterval;
        usedRevive = false;

        // initialize spawn locations
        enemySpawnLocations = new EnemySpawnLocation[SpawnsParent.childCount];
        for (int j = 0; j < enemySpawnLocations.Length; j++)
        {
            enemySpawnLocations[j] = new EnemySpawnLocation(SpawnsParent.GetChild(j));
            // Each child of SpawnsParent gets a TriggerObject on the named layer so occupancy can
            // be checked before spawning there.
            enemySpawnLocations[j].TriggerObject = enemySpawnLocations[j].SpawnLocation.gameObject.AddComponent<TriggerObject>();
            enemySpawnLocations[j].TriggerObject.SetRadius(SPAWN_TRIGGER_RADIUS);
            enemySpawnLocations[j].TriggerObject.SetLayer(LayerMask.NameToLayer(ENEMY_SPAWNER_TAG));
        }

        totalWaveStats = new WaveStats();
    }

    private void Start()
    {
        StartWave();
    }

    #region EventManager Methods

    private void EventManager_OnEmergencyRepairShip()
    {
        // Reports one Repair as used directly, not through the special-click path where Account
        // reduces stock.
        EventManager.SpecialUsed(SpecialType.Repair, 1);

        WelbeVel.Singleton<LoadInScenes>.Instance.ReloadAnimationScenes();
        ResetPlayer();
        ResetProjectiles();
        ClearEnemies();

        // Restarts the current wave without NextWave, at the same budget; nextBossWave was already
        // advanced when this wave began, so a repaired boss wave returns without its boss.
        StartWave();
    }

    private void EventManager_OnWaveClearAnimationFinished()
    {
        MenuManager.Instance.OpenMenu("WaveComplete", false, true);
    }
    private void EventManager_OnWaveFailAnimationFinished()
    {
        MenuManager.Instance.OpenMenu("EndofEndless", false, true);
    }

    private void EventManager_OnPlayerKilled()
    {
        // The first death opens the repair menu; any later death fails the wave. CheckRevive
        // shares the same flag.
        if (!usedRevive)
        {
            MenuManager.Instance.OpenMenu("EmergencyRepair", false, true);
            usedRevive = true;
        }
        else
        {
            WaveFailed();
        }
    }

    /// <summary>
    /// Checks if player has used his revival. If not play is revived (return true).
    /// Returns false if player is dead.
    /// </summary>
    public bool CheckRevive()
    {
        if (!usedRevive)
        {
            MenuManager.Instance.OpenMenu("EmergencyRepair", false, true);
            usedRevive = true;
            return true;
        }

        return false;
    }

    private void EventManager_OnEnemyKilled(Transform item)
    {
        // A kill from five alive restarts the spawn passes, which had stopped at five.
        enemyCounter = Mathf.Max(0, enemyCounter - 1);
        currentWaveStats.Kills++;

        // The wave ends only on a kill: with an empty queue and one enemy alive, that kill brings
        // the count to 0 and finishes the wave. The clamp above keeps a kill arriving after
        // ClearEnemies has reset the count from pushing it negative.
        if (enemyCounter <= 0 && timeline.Count == 0)
        {
            WaveFinished();
        }
        else if (enemyCounter == 4)
        {
            StartCoroutine(SpawnEnemies());
        }
    }

    private void EventManager_OnRegisterPlayer(Transform item)
    {
        player = item.GetComponent<Player>();
    }

    #endregion

    /// <summary>
    /// Player as already decided that he wants to play the next wave.
    /// </summary>
    public void LoadNextWave()
    {
        // Restores normal time scale and clears the old wave before NextWave raises the budget and
        // StartWave builds the new timeline.
        Time.timeScale = 1f;
        WelbeVel.Singleton<LoadInScenes>.Instance.ReloadAnimationScenes();
        ResetPlayer();
        ResetProjectiles();
        ClearEnemies();

        NextWave();
        StartWave();
    }

    public void NextWave()
    {
        curWeight += weightIncrease;
        weightIncrease += ExponentialWeightIncrease;
        statsModifier += 1f / (100 / StatsIncreasePerLevel);

        wave++;
    }

    private void StartWave()
    {
        currentWaveStats = new WaveStats();

        // create the enemy spawn timeline.
        timeline.Clear();

        // first we get all points to use.
        int pointsLeftToSpend = (int)curWeight;

        // then we find our strongest enemy we can use in this wave.
        int highestPossibleEnemy = GetHighestPossibleEnemy();

        // Walks down from the strongest eligible type, adding each one whose weight still fits,
        // and wraps to the top after index 0 until even Enemies[0] no longer fits. Weights
        // [1,3,5], highest index 2, budget 12: adds 5, 3, 1, then skips 5 and adds 3, leaving 0. A
        // weight below 1 can keep this loop from ending.
        int index = highestPossibleEnemy;
        while (pointsLeftToSpend > 0)
        {
            if (Enemies[index].Weight <= pointsLeftToSpend)
            {
                timeline.Add(Enemies[index]);
                pointsLeftToSpend -= Enemies[index].Weight;
            }

            index--;

            if (index < 0)
            {
                if (Enemies[0].Weight > pointsLeftToSpend)
                    break;

                index = highestPossibleEnemy;
            }
        }

        // if this wave is a special boss wave then we add our biggest boss as well
        if (wave == nextBossWave)
        {
            // The boss is the type one above the strongest eligible one, appended last so it
            // spawns after the rest.
            nextBossWave += BossSpawnInterval;

            if (highestPossibleEnemy + 1 < Enemies.Length)
                timeline.Add(Enemies[highestPossibleEnemy + 1]);
        }

        // and finally we start spawning, in place of the passes of an earlier wave
        StopAllCoroutines();
        StartCoroutine(SpawnEnemies());

        // notify that new wave has started
        EventManager.WaveStart(wave);
    }

    private IEnumerator SpawnEnemies()
    {
        // Each pass waits 5 seconds, so at most one enemy spawns per 5 seconds.
        yield return new WaitForSeconds(5f);

        if (enemyCounter < 5 && timeline.Count != 0)
        {
            Transform enemySpawn = null;

            int tries = 0;
            // Up to four random spawn points are tried; a point needs an empty trigger and a
            // squared distance from the player between 7500 and 5,000,000, about 87 to 2236 units,
            // so player must already be registered. If all four fail, this pass spawns nothing.
            while (enemySpawn == null && tries < 4)
            {
                int index = UnityEngine.Random.Range(0, enemySpawnLocations.Length);


                float dist = (enemySpawnLocations[index].SpawnLocation.position - player.transform.position).sqrMagnitude;
                if (enemySpawnLocations[index].TriggerObject.IsEmpty && dist > 7500f && dist < 5000000f)
                {
                    enemySpawn = enemySpawnLocations[index].SpawnLocation;
                    break;
                }
                else
                {
                    tries++;
                }
            }

            if (enemySpawn != null)
            {
                // Types whose enum name contains "Mech" use the mech prefab, all others the tank
                // prefab.
                if (timeline[0].Type.ToString().Contains("Mech"))
                {
                    // Instantiated under this transform, then detached to the scene root. The last
                    // SetEnemy argument is true once the wave is at least 5 past the type's
                    // StartLevel: StartLevel 2 gives true from wave 7.
                    EndlessMechAI instance = Instantiate(EnemyMechPrefab, enemySpawn.position, enemySpawn.rotation, this.transform).GetComponent<EndlessMechAI>();
                    instance.transform.SetParent(null);
                    instance.SetEnemy(timeline[0].Type, statsModifier, timeline[0].StartLevel + 5 <= wave);
                }
                else
                {
                    EndlessAI instance = Instantiate(EnemyTankPrefab, enemySpawn.position, enemySpawn.rotation, this.transform).GetComponent<EndlessAI>();
                    instance.transform.SetParent(null);
                    instance.SetEnemy(timeline[0].Type, statsModifier, timeline[0].StartLevel + 5 <= wave);
                }

                timeline.RemoveAt(0);
                enemyCounter++;
            }
        }

        // The chain of passes goes on until five are alive, even with an empty queue;
        // OnEnemyKilled starts it again when the count drops to four.
        if (enemyCounter < 5)
        {
            StartCoroutine(SpawnEnemies());
        }
    }

    /// <summary>
    /// Removes all enemies from the game.
    /// </summary>
    private void ClearEnemies()
    {
        // Destroys every object tagged "Enemy", then empties the queue and zeroes the alive count.
        GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");

        for (int j = 0; j < enemies.Length; j++)
        {
            Destroy(enemies[j]);
        }

        timeline.Clear();
        enemyCounter = 0;
    }

    public void ResetPlayer()
    {
        // Moves the player to the first PlayerSpawner found and zeroes steering and throttle
        // input.
        player.transform.position = FindObjectOfType<PlayerSpawner>().transform.position;
        player.ResetSpeed();
        player.ResetFlag();

        EventManager.UpdateSteeringInput(0f);
        EventManager.UpdateThrottleInput(0f);
    }

    private void ResetProjectiles()
    {
        Projectile[] projectiles = FindObjectsOfType<Projectile>();

        for (int j = 0; j < projectiles.Length; j++)
        {
            projectiles[j].DoSelfDestruct();
        }
    }

    #region Wave Completion

    private void WaveFinished()
    {
        Debug.Log("Finished!");

        FetchStats();
        EventManager.WaveClear(wave);
    }

    private void WaveFailed()
    {
        Debug.Log("Failed!");

        FetchStats();
        EventManager.WaveFailed(wave);
    }

    private void FetchStats()
    {
        // GameStats holds running totals, so each per-wave value is the total minus what earlier
        // waves already recorded: UnitsDestroyed 12 with 8 already in TotalWaveStats gives 4 for
        // this wave, and the total then becomes 12.
        currentWaveStats.KillRewards = GameStats.Instance.UnitsDestroyed - totalWaveStats.KillRewards;
        currentWaveStats.ItemDropsSoft = GameStats.Instance.TotalPickedUpCash - totalWaveStats.ItemDropsSoft;
        currentWaveStats.ItemDropsHard = GameStats.Instance.TotalPickedUpGold - totalWaveStats.ItemDropsHard;
        // Fixed wave payout: wave 4 gives 125 + 4 × 25 = 225 soft and 1 hard.
        currentWaveStats.WaveRewardsSoft = 125 + wave * 25;
        currentWaveStats.WaveRewardsHard = 1;

        totalWaveStats.Kills += currentWaveStats.Kills;
        totalWaveStats.KillRewards += currentWaveStats.KillRewards;
        totalWaveStats.WaveRewardsSoft += currentWaveStats.WaveRewardsSoft;
        totalWaveStats.WaveRewardsHard += currentWaveStats.WaveRewardsHard;
        totalWaveStats.ItemDropsSoft += currentWaveStats.ItemDropsSoft;
        totalWaveStats.ItemDropsHard += currentWaveStats.ItemDropsHard;
    }
    #endregion

    /// <summary>
    /// Returns the highest possible enemy in this wave.
    /// </summary>
    private int GetHighestPossibleEnemy()
    {
        // Returns the last index whose StartLevel has been reached, or 0 if none has; array order
        // is what StartWave's walk and the boss choice treat as strength.
        for (int j = Enemies.Length - 1; j > -1; j--)
        {
            if (Enemies[j].StartLevel <= wave)
            {
                return j;
            }
        }

        return 0;
    }

    /// <summary>
    /// Returns the inspector settings, not the current grown budget.
    /// </summary>
    public void GetWeightValues(out float startWeight, out float weightIncreasePerLevel, out float exponentialWeightIncrease)
    {
        startWeight = StartWeight;
        weightIncreasePerLevel = WeightIncreasePerLevel;
        exponentialWeightIncrease = ExponentialWeightIncrease;
    }

    #region Data Structures

    [Serializable]
    public class EndlessEnemy
    {
        public TankType Type;
        public int StartLevel;

        /// <summary>
        /// How strong the enemy is. Used to calculate how many enemies should spawn every wave.
        /// </summary>
        public int Weight = 1;
    }

    private class EnemySpawnLocation
    {
        public Transform SpawnLocation;
        public TriggerObject TriggerObject;

        public EnemySpawnLocation(Transform _spawnLocation)
        {
            SpawnLocation = _spawnLocation;
        }
    }

    [Serializable]
    public class WaveStats
    {
        public int Kills;

        public int KillRewards;

        public int WaveRewardsSoft;
        public int WaveRewardsHard;

        public float ItemDropsSoft;
        public float ItemDropsHard;
    }
    #endregion
}
