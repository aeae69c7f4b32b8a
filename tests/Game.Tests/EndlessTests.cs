/*
 * Builds a small endless-mode scene by hand and drives it frame by frame to check the endless
 * loop: waves spending a weighted budget on enemies, a wave ending in a clear or a fail, the
 * finish screens paying or only showing rewards, video doubling and repair, the emergency revive,
 * and the limits on spawn points and live enemies. EndlessWorld keeps the built manager, events
 * handler and finish screens in static fields, so each test calls Boot, then Build once, then
 * reads them. NextEnemy, Kill and StartBattle advance the engine loop until the state a test waits
 * for appears. Build uses Database.Instance and MenuManager.Instance, so every test boots before
 * building.
 */
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using WelbeVel.UI;
using Xunit;

/// <summary>
/// The endless scene as Unity would load it: three enemy types in the catalogue (Tank0, the given
/// second type, Tank2; weights 1, 2, 3; the strongest from wave 3), its tank and mech prefabs, the EndlessManager with spawn points 200 and 50 (too near) units
/// ahead of the player, the events
/// handler with its clear/fail animations, and the menus WaveComplete, EndofEndless, EmergencyRepair.
/// </summary>
public static class EndlessWorld
{
    /// <summary>
    /// Set by each Build and overwritten by the next one, so tests read the current world here
    /// instead of searching the scene.
    /// </summary>
    public static EndlessManager Manager;
    public static EndlessEventsHandler Events;
    /// <summary>
    /// The two finish screens differ only in FailType: Complete is shown after a cleared wave,
    /// Failed when the run ends.
    /// </summary>
    public static EndlessFinishUI Complete, Failed;

    /// <summary>
    /// startWeight is the first wave's spawn budget. second replaces the middle catalogue type,
    /// which unlocks at level 1 with weight 2, so passing a mech type sends that slot down the mech
    /// prefab path. The player is spawned at the origin and returned.
    /// </summary>
    public static MechPlayer Build(int startWeight, TankType second = TankType.Tank1)
    {
        PlayerWorld.Catalogue();
        // One enemy data shared by every type: 100 health and a reward of 10 per kill. The tests'
        // 20 for two kills and 150 health in wave 2 are built on these values.
        EnemyShipData enemy = ScriptableObject.CreateInstance<EnemyShipData>();
        enemy.Health = 100;
        enemy.DestructionReward = 10;
        // Only Tank2 is locked at wave 1. With a budget of 3 the weight-2 type is taken first and
        // Tank0 spends the remaining 1, which is the order the first test expects.
        EndlessManager.EndlessEnemy[] enemies = { Enemy(TankType.Tank0, 1, 1), Enemy(second, 1, 2), Enemy(TankType.Tank2, 3, 3) };
        foreach (EndlessManager.EndlessEnemy type in enemies)
        {
            GameObject model = PlayerWorld.Prefab(type.Type.ToString());
            ShipObject shipObject = model.AddComponent<ShipObject>();
            shipObject.ShipData = shipObject.EnemyData = enemy;
            Database.Instance.Tanks.Add(new Database.Tank { ID = type.Type.ToString(), Prefab = PlayerWorld.Asset(model) });
        }
        new GameObject("GameStats").AddComponent<GameStats>();

        // Tank types spawn as this EndlessTank with EndlessAI, and mech types spawn as EndlessMech
        // with EndlessMechAI. Enemies() searches only for EndlessAI, so a spawned mech never shows
        // up in it.
        GameObject tank = PlayerWorld.Prefab("EndlessTank");
        tank.tag = "Enemy";
        tank.AddComponent<EVP.VehicleController>();
        tank.AddComponent<EnemyHealth>().ExplosionParticlePrefab = PlayerWorld.Asset(PlayerWorld.Prefab("Blast"));
        EndlessAI ai = tank.AddComponent<EndlessAI>();
        ai.Navigator = PlayerWorld.Child(tank, "Agent").AddComponent<NavMeshAgent>();
        ai.FrontCollision = PlayerWorld.Child(tank, "Front").AddComponent<BoxCollisionEvents>();
        ai.BackCollision = PlayerWorld.Child(tank, "Back").AddComponent<BoxCollisionEvents>();
        GameObject mech = PlayerWorld.Prefab("EndlessMech");
        // The mech reuses the tank's explosion prefab asset instead of building a second one.
        mech.AddComponent<EnemyHealth>().ExplosionParticlePrefab = tank.GetComponent<EnemyHealth>().ExplosionParticlePrefab;
        EndlessMechAI mechAI = mech.AddComponent<EndlessMechAI>();
        mechAI.Navigator = mech.AddComponent<NavMeshAgent>();
        mechAI.SpawnParent = PlayerWorld.Child(mech, "Model").transform;

        // Each wave adds 1 to the budget and 50 percent to enemy stats, and every second wave is a
        // boss wave. The manager object is only activated after all of these fields and both spawn
        // points are set.
        GameObject go = PlayerWorld.Prefab("EndlessManager");
        Manager = go.AddComponent<EndlessManager>();
        Manager.Enemies = enemies;
        Manager.StartWeight = startWeight;
        Manager.WeightIncreasePerLevel = 1;
        Manager.StatsIncreasePerLevel = 50;
        Manager.BossSpawnInterval = 2;
        Manager.EnemyTankPrefab = PlayerWorld.Asset(tank);
        Manager.EnemyMechPrefab = PlayerWorld.Asset(mech);
        Manager.SpawnsParent = PlayerWorld.Child(go, "Spawns").transform;
        // Spawn is 200 units from the origin player and Near only 50. The spawn tests expect every
        // enemy at z 200, so Near is never picked.
        PlayerWorld.Child(Manager.SpawnsParent.gameObject, "Spawn").transform.position = new Vector3(0, 0, 200);
        PlayerWorld.Child(Manager.SpawnsParent.gameObject, "Near").transform.position = new Vector3(0, 0, 50);
        go.SetActive(true);

        GameObject events = PlayerWorld.Prefab("EndlessEvents");
        Events = events.AddComponent<EndlessEventsHandler>();
        // The same object is shown when a wave ends and hidden when its animation finishes, so one
        // activeSelf flag can be watched going on and then off. The clear and fail objects both
        // start inactive.
        Events.EnableOnWaveEnd = Events.DisableOnWaveClearAnimationFinished = new[] { new GameObject("ClearAnimation") };
        Events.EnableOnWaveFailed = Events.DisableOnWaveFailedAnimationFinished = new[] { new GameObject("FailAnimation") };
        Events.EnableOnWaveEnd[0].SetActive(false);
        Events.EnableOnWaveFailed[0].SetActive(false);
        events.SetActive(true);

        Complete = Finish("WaveComplete", MissionFinishUI.eFailType.Complete);
        Failed = Finish("EndofEndless", MissionFinishUI.eFailType.Failed);
        Menu("EmergencyRepair").AddComponent<EmergencyRepair>();
        return PlayerWorld.Spawn(Vector3.zero);
    }

    static EndlessManager.EndlessEnemy Enemy(TankType type, int startLevel, int weight)
    {
        return new EndlessManager.EndlessEnemy { Type = type, StartLevel = startLevel, Weight = weight };
    }

    /// <summary>
    /// Builds a finish menu with cash and gold text pairs for current currency, shop currency and
    /// the total, plus the double-reward and repair video buttons and the repair pulse. Tests read
    /// the reward breakdown from the total bar's cash text.
    /// </summary>
    static EndlessFinishUI Finish(string id, MissionFinishUI.eFailType type)
    {
        GameObject menu = Menu(id);
        EndlessFinishUI ui = menu.AddComponent<EndlessFinishUI>();
        ui.FailType = type;
        ui.CurrentCurrency = Bar(menu, "Currency");
        ui.SpecialWeaponShopCurrency = Bar(menu, "ShopCurrency");
        ui.TotalBar = Bar(menu, "Total");
        ui.RewardVideo = PlayerWorld.Child(menu, "DoubleReward").AddComponent<UIButton>();
        ui.RepairVideo = PlayerWorld.Child(menu, "RepairVideo").AddComponent<UIButton>();
        ui.RepairPulse = PlayerWorld.Child(menu, "RepairPulse");
        return ui;
    }

    /// <summary>
    /// The child names are the prefix plus Cash or Gold, for example TotalCash and TotalGold.
    /// </summary>
    static MissionFinishUI.StatsBar Bar(GameObject menu, string name)
    {
        return new MissionFinishUI.StatsBar
        {
            CashText = PlayerWorld.Child(menu, name + "Cash").AddComponent<Text>(),
            GoldText = PlayerWorld.Child(menu, name + "Gold").AddComponent<Text>()
        };
    }

    /// <summary>
    /// Registering under the id is how tests later reach the EmergencyRepair menu through
    /// MenuManager.GetMenuInfo.
    /// </summary>
    public static GameObject Menu(string id)
    {
        GameObject menu = PlayerWorld.Prefab(id);
        MenuManager.Instance.RegisterMenu(id, menu.AddComponent<RectTransform>());
        return menu;
    }

    /// <summary>
    /// Only active EndlessAI components are found, so destroyed tanks and all mechs are left out of
    /// the count.
    /// </summary>
    public static EndlessAI[] Enemies()
    {
        return Object.FindObjectsOfType<EndlessAI>();
    }

    /// <summary>
    /// Runs until the next spawn pass (one every 5 s) has put its enemy on the field.
    /// </summary>
    public static EndlessAI NextEnemy()
    {
        // Runs frames until the live count differs from the count on entry, for at most 1000
        // frames. It then returns the enemy at index alive, so with none alive on entry it returns
        // the first one found.
        int alive = Enemies().Length;
        for (int i = 0; i < 1000 && Enemies().Length == alive; i++)
        {
            EngineLoop.Frame();
        }
        return Enemies()[alive];
    }

    /// <summary>
    /// After a revive or a next wave the loading screen reloads the animation scenes and waits
    /// paused for the player's StartBattle.
    /// </summary>
    public static void StartBattle()
    {
        // Waits up to 100 frames for the button to show. It then checks that the game is paused at
        // time scale 0, clicks, and checks that time runs at 1 again.
        UIButton start = WelbeVel.LoadingScreen.LoadingScreen.Instance.StartBattle;
        for (int i = 0; i < 100 && !start.gameObject.activeInHierarchy; i++)
        {
            EngineLoop.Frame();
        }
        Assert.Equal(0f, Time.timeScale);
        start.OnPointerClick(new PointerEventData(null));
        Assert.Equal(1f, Time.timeScale);
    }

    public static void Kill(Component unit)
    {
        // 10000 damage outweighs every health used here (100 and 150). The frame after lets the
        // death be handled before the caller inspects the wave.
        unit.GetComponent<Health>().Damage(10000);
        EngineLoop.Frame();
    }
}

public class EndlessTests : GameTest
{
    [Fact]
    public void AWaveSpawnsItsPlanAndClearingItPaysOnTheFinishScreen()
    {
        Boot();
        EndlessWorld.Build(3);
        EndlessManager manager = EndlessWorld.Manager;
        Assert.Equal(1, manager.CurrentWave);

        // a budget of 3 takes the strongest unlocked enemy (weight 2) first, then one of weight 1
        EndlessAI first = EndlessWorld.NextEnemy();
        Assert.Equal((TankType)1, first.TankType);
        // The first enemy appears at the far point, without a parent, with the data's unscaled 100
        // health at wave 1.
        Assert.Equal(new Vector3(0, 0, 200), first.transform.position);
        Assert.Null(first.transform.parent);
        Assert.Equal(100f, first.GetComponent<Health>().StartHealth);
        EndlessWorld.Kill(first);
        EndlessAI second = EndlessWorld.NextEnemy();
        Assert.Equal((TankType)0, second.TankType);
        GameObject clear = EndlessWorld.Events.EnableOnWaveEnd[0];
        // One enemy is still due, so the clear animation has not started yet.
        Assert.False(clear.activeSelf);

        int soft = Account.Instance.SoftCurrency;
        int hard = Account.Instance.HardCurrency;
        EndlessWorld.Kill(second);
        // The last kill ends the wave. The clear animation shows and the stats hold 2 kills at 10
        // each, but no currency is paid yet.
        Assert.True(clear.activeSelf);
        Assert.Equal(2, manager.CurrentWaveStats.Kills);
        Assert.Equal(20, manager.CurrentWaveStats.KillRewards);
        Assert.Equal(soft, Account.Instance.SoftCurrency);

        // Only finishing the clear animation hides it, opens WaveComplete, pauses the game and
        // pays out. That is 170 soft currency (125 plus 25 plus the 20 in kill rewards) and 1
        // hard.
        EndlessWorld.Events.WaveClearedAnimationFinished();
        Assert.False(clear.activeSelf);
        Assert.True(EndlessWorld.Complete.gameObject.activeSelf);
        Assert.Equal(soft + 125 + 25 + 20, Account.Instance.SoftCurrency);
        Assert.Equal(hard + 1, Account.Instance.HardCurrency);
        Assert.Equal(0f, Time.timeScale);
    }

    [Fact]
    public void AMechTypeSpawnsAnEndlessMechAndATankTypeAnEndlessTank()
    {
        Boot();
        // With Mech7 in the weight-2 slot, a budget of 3 spawns the mech first, which Enemies()
        // does not list, and Tank0 comes next.
        EndlessWorld.Build(3, TankType.Mech7);
        for (int i = 0; i < 1000 && Object.FindObjectOfType<EndlessMechAI>() == null; i++)
            EngineLoop.Frame();
        EndlessMechAI mech = Object.FindObjectOfType<EndlessMechAI>();
        Assert.Equal(TankType.Mech7, mech.TankType);
        Assert.Empty(EndlessWorld.Enemies());

        Assert.Equal(TankType.Tank0, EndlessWorld.NextEnemy().TankType);
    }

    [Fact]
    public void TheFinishScreenDoublesAndRepairsByVideoAndTheNextWaveGrowsWithABoss()
    {
        Boot();
        // A budget of 1 buys only Tank0, so one kill clears wave 1.
        MechPlayer player = EndlessWorld.Build(1);
        EndlessWorld.Kill(EndlessWorld.NextEnemy());
        EndlessWorld.Events.WaveClearedAnimationFinished();
        EndlessFinishUI screen = EndlessWorld.Complete;
        int soft = Account.Instance.SoftCurrency;
        int hard = Account.Instance.HardCurrency;

        // After two frames the double-reward video pays another 160 soft (150 plus the single 10
        // kill reward) and 1 hard, and its button can no longer be pressed.
        screen.RewardVideo.onClick.Invoke();
        EngineLoop.Frames(2);
        Assert.Equal(soft + 150 + 10, Account.Instance.SoftCurrency);
        Assert.Equal(hard + 1, Account.Instance.HardCurrency);
        Assert.False(screen.RewardVideo.Interactable);

        Health health = player.GetComponent<Health>();
        // The repair video restores the 30 lost health in full, then disables its button and hides
        // the pulse.
        health.Damage(30);
        screen.RepairVideo.onClick.Invoke();
        EngineLoop.Frames(2);
        Assert.Equal(health.StartHealth, health.CurrentHealth);
        Assert.False(screen.RepairVideo.Interactable);
        Assert.False(screen.RepairPulse.activeSelf);

        // The player is moved off the origin so the test can show that LoadNextWave puts the
        // player back at zero.
        player.transform.position = new Vector3(30, 0, 30);
        EndlessWorld.Manager.LoadNextWave();
        Assert.Equal(2, EndlessWorld.Manager.CurrentWave);
        Assert.Equal(Vector3.zero, player.transform.position);
        EndlessWorld.StartBattle();

        // budget 2 takes the weight-2 enemy; wave 2 is a boss wave, adding the first locked type;
        // enemy stats grow by a half per wave (StatsIncreasePerLevel 50)
        EndlessAI next = EndlessWorld.NextEnemy();
        // After 200 more frames only the weight-2 enemy is alive; the boss arrives with the next
        // spawn pass.
        EngineLoop.Frames(200);
        Assert.Single(EndlessWorld.Enemies());
        EndlessAI boss = EndlessWorld.NextEnemy();
        Assert.Equal((TankType)1, next.TankType);
        Assert.Equal((TankType)2, boss.TankType);
        // 100 health grown by half for wave 2 gives 150.
        Assert.Equal(150f, boss.GetComponent<Health>().StartHealth);
    }

    [Fact]
    public void TheFirstDeathOffersAVideoRepairAndTheSecondEndsTheRunOnTheFailScreen()
    {
        Boot();
        MechPlayer player = EndlessWorld.Build(3);
        EndlessWorld.NextEnemy();
        Health health = player.GetComponent<Health>();

        // The first death opens EmergencyRepair. Watching the ad restores full health, closes the
        // menu and clears the field, and the wave restarts through the loading screen, where the
        // weight-2 enemy again spawns first.
        health.Damage(10000);
        GameObject repair = MenuManager.Instance.GetMenuInfo("EmergencyRepair").MenuRect.gameObject;
        Assert.True(repair.activeSelf);
        repair.GetComponent<EmergencyRepair>().WatchAd();
        EngineLoop.Frames(2);
        Assert.False(repair.activeSelf);
        Assert.Equal(health.StartHealth, health.CurrentHealth);
        Assert.Empty(EndlessWorld.Enemies());
        EndlessWorld.StartBattle();
        Assert.Equal((TankType)1, EndlessWorld.NextEnemy().TankType);

        GameObject fail = EndlessWorld.Events.EnableOnWaveFailed[0];
        int soft = Account.Instance.SoftCurrency;
        // The second death skips the repair offer: the fail animation shows, and the player object
        // is gone one frame later.
        health.Damage(10000);
        EngineLoop.Frame();
        Assert.False(repair.activeSelf);
        Assert.True(fail.activeSelf);
        Assert.True(player == null);

        EndlessWorld.Events.WaveFailedAnimationFinished();
        Assert.False(fail.activeSelf);
        Assert.True(EndlessWorld.Failed.gameObject.activeSelf);
        // 400 frames give the breakdown time to fill in its text.
        EngineLoop.Frames(400);
        // the breakdown shows the wave reward 150 with the ship's 1.5 bonus; nothing is paid
        Assert.Equal("+ 225", EndlessWorld.Failed.TotalBar.CashText.text);
        Assert.Equal(soft, Account.Instance.SoftCurrency);
    }

    [Fact]
    public void DecliningTheRepairEndsTheRunAndTheLeaderboardKeepsTheKills()
    {
        Boot();
        // A stored best of 3 kills, more than this run's single kill, which the test expects to
        // stay saved.
        SecurePlayerPrefs.SetInt("EndlessKills", 3);
        MechPlayer player = EndlessWorld.Build(3);
        // The leaderboard sits on the fail screen, has one board ID and posts its score when it
        // starts.
        LeaderboardHighscore board = PlayerWorld.Child(EndlessWorld.Failed.gameObject, "Leaderboard").AddComponent<LeaderboardHighscore>();
        board.LeaderboardIDs = new[] { new LeaderboardHighscore.LeaderboardData { LeaderBoardID = "endless" } };
        board.NotLoggedInState = PlayerWorld.Child(board.gameObject, "LogIn");
        board.LoggedInState = PlayerWorld.Child(board.gameObject, "Ranks");
        board.WorldRank = PlayerWorld.Child(board.gameObject, "World").AddComponent<Text>();
        board.SocialRank = PlayerWorld.Child(board.gameObject, "Social").AddComponent<Text>();
        board.TankName = PlayerWorld.Child(board.gameObject, "Tank").AddComponent<Text>();
        board.PostScoreOnStart = true;
        PlayerWorld.Data.UIFriendlyName = "Walker";
        EndlessWorld.Kill(EndlessWorld.NextEnemy());

        player.GetComponent<Health>().Damage(10000);
        // Closing the repair offer instead of watching the ad ends the run just like a second
        // death.
        MenuManager.Instance.GetMenuInfo("EmergencyRepair").MenuRect.GetComponent<EmergencyRepair>().Close();
        EngineLoop.Frame();
        Assert.True(player == null);
        Assert.True(EndlessWorld.Events.EnableOnWaveFailed[0].activeSelf);

        EndlessWorld.Events.WaveFailedAnimationFinished();
        EngineLoop.Frame();
        Assert.Equal(1, EndlessWorld.Manager.TotalWaveStats.Kills);
        // the best run saved stays; the breakdown counts the kill once: (150 + 10) * 1.5
        Assert.Equal(3, SecurePlayerPrefs.GetInt("EndlessKills", 0));
        EngineLoop.Frames(400);
        Assert.Equal("+ 240", EndlessWorld.Failed.TotalBar.CashText.text);
        // With no one logged in, the logged-out state shows, TankName takes the ship's friendly
        // name and the world rank shows a dash.
        Assert.True(board.NotLoggedInState.activeSelf);
        Assert.False(board.LoggedInState.activeSelf);
        Assert.Equal("Walker", board.TankName.text);
        Assert.Equal("-", board.WorldRank.text);
    }

    [Fact]
    public void SpawnsSkipPointsNearThePlayerAndKeepAtMostFiveAlive()
    {
        Boot();
        // Fixed seed so the random choice between spawn points repeats from run to run.
        Random.InitState(5);
        EndlessWorld.Build(9); // six enemies: weights 2 + 1, three times
        for (int i = 0; i < 5; i++)
        {
            EndlessWorld.NextEnemy();
        }
        // The sixth planned enemy is held back for 600 frames while five are alive.
        EngineLoop.Frames(600);
        EndlessAI[] alive = EndlessWorld.Enemies();
        Assert.Equal(5, alive.Length);
        Assert.All(alive, x => Assert.Equal(200f, x.transform.position.z));

        // A kill frees a slot, so the held sixth enemy spawns, again at the far point.
        EndlessWorld.Kill(alive[0]);
        Assert.Equal(200f, EndlessWorld.NextEnemy().transform.position.z);
        Assert.Equal(5, EndlessWorld.Enemies().Length);
    }

    [Fact]
    public void AKillBeforeFiveAreAliveKeepsTheSpawnsFiveSecondsApart()
    {
        Boot();
        EndlessWorld.Build(9);
        // Killing the first enemy before the second spawns does not bring the next spawn forward:
        // 200 frames after the second spawns, no third has joined it.
        EndlessWorld.Kill(EndlessWorld.NextEnemy());
        EndlessWorld.NextEnemy();
        EngineLoop.Frames(200);
        Assert.Single(EndlessWorld.Enemies());
    }
}
