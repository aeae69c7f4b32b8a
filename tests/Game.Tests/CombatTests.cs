/*
 * Builds a battle scene in code and steps it frame by frame to check how shells, guns, special
 * powers, turrets, health, props, visibility swaps and exhaust effects behave. The static Arena
 * helpers create each prefab inactive, set its fields, register it under a resource path and then
 * activate it. They also create scene singletons and fill Database entries. Each test calls Boot
 * and then either Arena.Build or Arena.Duel. It fires EventManager events, advances EngineLoop,
 * and asserts on the active objects it finds. Database.Instance, Account.Instance,
 * GameStats.Instance, the stored player prefs and the static Arena.Explosion are shared, so Build
 * must run before any ship is made.
 */
using System.Linq;
using BehaviorDesigner.Runtime;
using DG.Tweening;
using PathologicalGames;
using UnityEngine;
using Xunit;

/// <summary>
/// The battle scene a mission brings, built in code as Unity would load it: the pools, spawn and
/// game managers, camera, and the Database entries (shells, guns, tanks, commander).
/// </summary>
static class Arena
{
    /// <summary>
    /// The object starts inactive, so Unity holds off Awake and OnEnable on the added components
    /// until the caller has set their fields and activates it, usually through Asset.
    /// </summary>
    public static GameObject Prefab(string name, params System.Type[] components)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        foreach (System.Type t in components) go.AddComponent(t);
        return go;
    }

    // Makes the built object a prefab asset (copies of it come out active).
    public static GameObject Asset(GameObject go)
    {
        // Every asset is registered under the "t-combat/" prefix plus its object name, so a path
        // written elsewhere, such as the turret's "t-combat/Turret", only resolves if the names
        // match exactly.
        Resources.Register("t-combat/" + go.name, go);
        // Activating wakes the asset's own components, so every field they read must already be
        // set when this runs.
        go.SetActive(true);
        return go;
    }

    public static GameObject Child(GameObject parent, string name, Vector3 local = default(Vector3))
    {
        GameObject go = new GameObject(name);
        // worldPositionStays is false, so the offset below is applied in the parent's space
        // whatever the parent's own transform is.
        go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = local;
        return go;
    }

    /// <summary>
    /// The object is active from the start, so the component wakes inside AddComponent; the tag is
    /// set first so that wake-up already sees it.
    /// </summary>
    public static T Scene<T>(string name, Vector3 position = default(Vector3), string tag = null) where T : Component
    {
        GameObject go = new GameObject(name);
        go.transform.position = position;
        if (tag != null) go.tag = tag;
        return go.AddComponent<T>();
    }

    /// <summary>
    /// A projectile asset with a Rigidbody and SphereCollider alongside it, registered and active.
    /// </summary>
    public static GameObject Shell<T>(string name) where T : Projectile
    {
        return Asset(Prefab(name, typeof(Rigidbody), typeof(SphereCollider), typeof(T)));
    }

    /// <summary>
    /// Any earlier entry for the type is removed first, so a later call such as in Duel or Turret
    /// replaces the Build default instead of leaving two entries for one type.
    /// </summary>
    public static void SetShell(ProjectileType type, GameObject shell, float fireRate = 1f)
    {
        Database.Projectiles.RemoveAll(p => p.Type == type);
        ProjectileData data = ScriptableObject.CreateInstance<ProjectileData>();
        data.FireRate = fireRate;
        Database.Projectiles.Add(new Database.Projectile { Type = type, Shell = shell, ProjectileData = data });
    }

    /// <summary>
    /// Shorthand for the shared Database singleton that every helper fills.
    /// </summary>
    static Database Database { get { return Database.Instance; } }

    /// <summary>
    /// Set by Build and handed to every health component as its explosion prefab; being static, it
    /// keeps the last test's value until Build runs again.
    /// </summary>
    public static GameObject Explosion;

    /// <summary>
    /// Each call adds a fresh set of scene objects and another commander entry, so tests call it
    /// once, either directly or through Duel.
    /// </summary>
    public static void Build()
    {
        // Only the projectile pool gets an explicit name; the ship pool keeps its default.
        Scene<SpawnPool>("Pools").poolName = "Projectiles";
        Scene<SpawnPool>("Ships");
        Scene<Transform>("ParticlePool", default(Vector3), "ParticlePool");
        Scene<Camera>("Camera", default(Vector3), "MainCamera");
        Scene<SpawnManager>("SpawnManager");
        Scene<GameStats>("GameStats");
        Explosion = Asset(Prefab("Explosion", typeof(ParticleSystem)));
        Scene<GameManager>("GameManager").EnemyDestroyedEffect = Explosion;
        SetShell(ProjectileType.FlakCannon, Shell<StraightShell>("Flak"));
        SetShell(ProjectileType.Flamethrower, Asset(Prefab("Flame", typeof(ParticleSystem), typeof(AudioSource))));
        Database.Commanders.Add(ScriptableObject.CreateInstance<CommanderDataObject>());
    }

    // A tank model with one gun slot (mount limited to +-90 degrees) and its gun in the Database.
    public static GameObject Tank(string id, ShipDataObject data)
    {
        // The model starts inactive so its gun slot can be filled before Asset activates it.
        GameObject tank = Prefab(id, typeof(ShipObject), typeof(BoxCollider), typeof(Animator));
        GameObject mount = Child(tank, "Mount", new Vector3(0, 2, 0));
        ShipObject ship = tank.GetComponent<ShipObject>();
        // The same data serves as ShipData and EnemyData, so one model builder covers both the
        // player and enemies.
        ship.ShipData = data;
        ship.EnemyData = data;
        // Locations and RotationLimit are parallel lists, and the single mount at index 0 pairs
        // with the single -90..90 limit.
        GunSlot slot = new GunSlot { SlotType = SlotType.MainGunsA1, Controllable = true };
        slot.Locations.Add(mount.transform);
        slot.RotationLimit.Add(new Vector2(-90, 90));
        ship.GunSlots.Add(slot);
        Database.Tanks.Add(new Database.Tank { ID = id, Prefab = Asset(tank) });

        // The gun entry is keyed by the ship data's name rather than the tank id: "PlayerShip" for
        // the player, "EnemyShipTank0" for a Tank0 enemy.
        Gun gun = Prefab(data.name + "Gun", typeof(Gun)).GetComponent<Gun>();
        // The muzzle sits 2 units forward of the gun origin, which is the spawn point the first
        // test checks a shell against.
        gun.FirePositions = new[] { Child(gun.gameObject, "Muzzle", new Vector3(0, 0, 2)).transform };
        gun.HasRotationLimit = true;
        gun.SpecialGunSpawnPoint = new[] { Child(gun.gameObject, "SpecialMount", Vector3.up).transform };
        Database.Guns.Add(new Database.Gun { ID = data.name, Prefab = Asset(gun.gameObject) });
        return tank;
    }

    // The player's ship (primary damage 35 + 115 * 0.2 = 58, armour 35 + 60 * 0.5 = 65), as the
    // mission scene holds it; it builds itself from the Database on Start.
    public static Player Player(System.Action<GameObject> fit = null)
    {
        // Only the two level minimums are set; every other PlayerShipData field keeps its default.
        PlayerShipData data = ScriptableObject.CreateInstance<PlayerShipData>();
        data.name = "PlayerShip";
        data.PrimaryGunLvlMin = 0.2f;
        data.ArmorLvlMin = 0.5f;
        Tank("PlayerTank", data);
        GameObject go = new GameObject("Player");
        // The player stays inactive while the fit callback runs, so launchers added there exist
        // before SetVehicleStats and Player wake. Since the ship only builds on Start, callers
        // step two frames afterwards.
        go.SetActive(false);
        go.tag = "Player";
        go.AddComponent<SetVehicleStats>();
        go.AddComponent<PlayerHealth>().ExplosionParticlePrefab = Explosion;
        Player player = go.AddComponent<Player>();
        if (fit != null) fit(go);
        go.SetActive(true);
        return player;
    }

    // An enemy tank (health 100, damage 30, fire rate 1 s, range 200, reward 3).
    public static void EnemyTank(string tankId)
    {
        // Returns early when the tank id is already known, so several enemies on one TankType
        // share one model and gun entry, while a different type such as Tank1 gets its own.
        if (Database.Tanks.Any(t => t.ID == tankId)) return;
        EnemyShipData data = ScriptableObject.CreateInstance<EnemyShipData>();
        data.name = "EnemyShip" + tankId;
        data.Health = 100;
        data.Damage = 30;
        data.FireRate = 1;
        data.Range = 200;
        data.DestructionReward = 3;
        Tank(tankId, data);
    }

    // An enemy (or ally) on that tank; its tree talks to it through the listener.
    public static T Enemy<T>(Vector3 position, TankType tank = TankType.Tank0) where T : Enemy
    {
        // The tank id is the enum's name, for example "Tank0", so this enemy's gun is looked up as
        // "EnemyShipTank0".
        EnemyTank(tank.ToString());
        GameObject go = new GameObject(typeof(T).Name);
        go.SetActive(false);
        go.transform.position = position;
        go.AddComponent<BehaviorEventListener>();
        // The check compares exact types, so only AllyShip gets AllyHealth; every other Enemy type
        // gets EnemyHealth.
        if (typeof(T) == typeof(AllyShip)) go.AddComponent<AllyHealth>().ExplosionParticlePrefab = Explosion;
        else go.AddComponent<EnemyHealth>().ExplosionParticlePrefab = Explosion;
        T enemy = go.AddComponent<T>();
        // TankType is set while the object is still inactive, so it is already in place when
        // activation wakes the enemy.
        enemy.TankType = tank;
        go.SetActive(true);
        return enemy;
    }

    // Player, enemy 100 ahead, both ships built, with the given shell for their guns.
    public static Enemy Duel(GameObject shell)
    {
        // Build registers the default Flak shell and the given shell then replaces it, so both the
        // player's gun and the enemy's gun fire the given shell.
        Build();
        SetShell(ProjectileType.FlakCannon, shell);
        Player();
        // The player sits at the origin, so the enemy stands 100 units straight ahead.
        Enemy enemy = Enemy<Enemy>(new Vector3(0, 0, 100));
        EngineLoop.Frames(2);
        return enemy;
    }

    public static void Attack(Enemy enemy, Component target)
    {
        // Drives the enemy the way its behaviour tree would, through the listener's ShipAttack.
        enemy.GetComponent<BehaviorEventListener>().ShipAttack(target.gameObject);
    }

    // A special-power launcher the player's ship carries in the scene.
    public static void Launcher(GameObject ship, SpecialType type, ProjectileType shell)
    {
        // The tube is named after the power, for example "MissileTube", and sits 1 unit up; it is
        // also the gun's only fire position.
        GameObject tube = Child(ship, type + "Tube", Vector3.up);
        Gun gun = tube.AddComponent<Gun>();
        gun.FirePositions = new[] { tube.transform };
        // The SpecialFireable must be added while the ship is inactive, which is why tests call
        // this from the fit callback of Player.
        SpecialFireable f = ship.AddComponent<SpecialFireable>();
        f.SpecialPowerType = type;
        f.ProjectileType = shell;
        f.Guns.Add(gun);
    }

    // A special turret (damage 60, a volley a second for 3 s, 5 s cooldown) saved as the player's.
    public static void Turret(TurretType type, GameObject shell, int barrels)
    {
        // The turret fires whatever is registered as MachineGun, so this replaces that shell with
        // the turret's own.
        SetShell(ProjectileType.MachineGun, shell);
        SpecialGun sp = ScriptableObject.CreateInstance<SpecialGun>();
        sp.ID = "Turret";
        sp.TurretType = type;
        sp.ProjectileType = ProjectileType.MachineGun;
        // The tests read 60 damage from a one-barrel turret and 30 from each rocket of a
        // two-barrel turret.
        sp.Damage = 0.1f;
        sp.FireRate = 0.9f;
        sp.Duration = 3;
        sp.CoolDown = 5;
        // This path only resolves because the turret asset below is named "Turret" and registered
        // under the same prefix.
        sp.Prefab = new ResourceGameObject { Path = "t-combat/Turret" };
        Database.SpecialGuns.Add(sp);
        GameObject turret = Prefab("Turret", typeof(PlayerTurretAI), typeof(TurretController));
        GameObject yaw = Child(turret, "Yaw");
        GameObject pitch = Child(yaw, "Pitch");
        Gun gun = pitch.AddComponent<Gun>();
        gun.LockRotation = true;
        // One fire position per barrel, all at the same spot 1 unit forward of Pitch and named
        // Barrel0, Barrel1 and so on.
        gun.FirePositions = Enumerable.Range(0, barrels).Select(i => Child(pitch, "Barrel" + i, Vector3.forward).transform).ToArray();
        TurretController tc = turret.GetComponent<TurretController>();
        tc.Guns.Add(gun);
        tc.RotateSpeed = 50;
        // The controller aims by turning the Yaw transform for heading and the Pitch transform for
        // elevation at RotateSpeed 50.
        tc.Turret = new TurretController.TurretMovement { TurretFirePoints = gun.FirePositions, TurretXaxis = pitch.transform, TurretYaxis = yaw.transform };
        Asset(turret);
        // Default stats naming the turret are stored as XML under the "PlayerTank_Stats" key,
        // which matches the tank id Player builds. Tests therefore call Turret before Player.
        ShipStats stats = CharacterShip.CreateDefaultShipsStats();
        stats.SpecialGunId = "Turret";
        SecurePlayerPrefs.SetString("PlayerTank_Stats", WelbeVel.Serialize.SerializeToString.XmlSerializeToString(stats));
    }

    public static T[] Flying<T>() where T : Component
    {
        // FindObjectsOfType skips inactive objects, so shells that went back to their pool drop
        // out of the result, and the tests use that as their check for return to the pool.
        return Object.FindObjectsOfType<T>();
    }

    // The engine's report of a projectile touching the target's collider.
    public static void Hit(Component projectile, Component target)
    {
        // The first collider on the target or its children receives the hit. The contact point is
        // that collider's position with an upward normal.
        Collider c = target.GetComponentInChildren<Collider>();
        // SendMessage calls OnCollisionEnter on every component of the projectile's object,
        // standing in for the physics report.
        projectile.SendMessage("OnCollisionEnter", new Collision(c, new ContactPoint(c.transform.position, Vector3.up)));
    }
}

public class CombatTests : GameTest
{
    /// <summary>
    /// Looked up on every access, so after the player is destroyed this compares equal to null.
    /// </summary>
    static Player Player { get { return Object.FindObjectOfType<Player>(); } }

    /// <summary>
    /// The remaining count of that power on the shared account.
    /// </summary>
    static int Stock(SpecialType type) { return Account.Instance.SpecialPowerAmounts[type]; }

    /// <summary>
    /// The shell is the pool's copy: 58 damage taken from 100 health leaves 42, and the hit sends
    /// it back to the pool.
    /// </summary>
    [Fact]
    public void FireInputShootsAPooledShellFromThePlayerGunThatDamagesWhatItHits()
    {
        Boot();
        Enemy enemy = Arena.Duel(Arena.Shell<StraightShell>("Flak"));

        // Firing is synchronous, so the shell exists without stepping a frame.
        EventManager.FireInput();
        StraightShell shell = Arena.Flying<StraightShell>().Single();
        Assert.Equal(58f, shell.damage);
        Assert.Equal(Player.GetComponent<Fireable>().Guns[0].FirePositions[0].position, shell.transform.position);

        Arena.Hit(shell, enemy);
        Assert.Equal(42f, enemy.GetComponent<Health>().CurrentHealth);
        Assert.Equal(Player.transform, enemy.GetComponent<Health>().lastAttacker);
        Assert.Empty(Arena.Flying<StraightShell>());
    }

    /// <summary>
    /// The radius is 8 units. The near enemy 6 units from the blast takes the same 58 as the direct
    /// target, the far one 12 units away keeps 100, and the direct target is hit only once (42, not
    /// -16).
    /// </summary>
    [Fact]
    public void ASplashDamagesTheUnitsWithinItsRadiusOnceAndNoneBeyond()
    {
        Boot();
        Enemy enemy = Arena.Duel(Arena.Shell<StraightShell>("Flak"));
        Enemy near = Arena.Enemy<Enemy>(new Vector3(6, 0, 100));
        Enemy far = Arena.Enemy<Enemy>(new Vector3(12, 0, 100));
        EngineLoop.Frames(2);
        EventManager.FireInput();
        StraightShell shell = Arena.Flying<StraightShell>().Single();
        shell.UseDamageRadius = true;
        shell.DamageRadius = 8;
        // the blast takes the colliders on the shell's own layer
        shell.gameObject.layer = LayerMask.NameToLayer("Enemy");
        // The shell is moved onto the struck enemy so the radius is measured from there.
        shell.transform.position = enemy.transform.position;

        Arena.Hit(shell, enemy);
        Assert.Equal(42f, enemy.GetComponent<Health>().CurrentHealth);
        Assert.Equal(42f, near.GetComponent<Health>().CurrentHealth);
        Assert.Equal(100f, far.GetComponent<Health>().CurrentHealth);
    }

    /// <summary>
    /// A camera yaw of 120 lies past the +90 limit, so the gun stops at 90 and refuses to fire
    /// while the camera points outside the arc.
    /// </summary>
    [Fact]
    public void PlayerGunsTurnWithTheCameraWithinTheirArcAndKeepTheirFireRate()
    {
        Boot();
        Arena.Duel(Arena.Shell<StraightShell>("Flak"));
        Gun gun = Player.GetComponent<Fireable>().Guns[0];

        EventManager.CameraYawChanged(120);
        EngineLoop.Frames(40);
        Assert.Equal(90f, gun.transform.eulerAngles.y, 1);
        EventManager.FireInput();
        Assert.Empty(Arena.Flying<StraightShell>());

        EventManager.CameraYawChanged(30);
        // Two fire inputs in the same frame give a single shell, because the 1 s fire rate has not
        // elapsed.
        EventManager.FireInput();
        EventManager.FireInput();
        Assert.Single(Arena.Flying<StraightShell>());
        // 55 frames are enough for the fire rate to allow the next shot.
        EngineLoop.Frames(55);
        EventManager.FireInput();
        Assert.Equal(2, Arena.Flying<StraightShell>().Length);

        // on a ship turned to 90 the arc turns with it
        Player.transform.rotation = Quaternion.Euler(0, 90, 0);
        // With the hull turned to 90 the -90..90 arc spans 0..180 in world yaw, so 150 is
        // reachable.
        EventManager.CameraYawChanged(150);
        EngineLoop.Frames(40);
        Assert.Equal(150f, gun.transform.eulerAngles.y, 1);
    }

    /// <summary>
    /// Toggling the Fireable off and on must leave it still following the camera and still able to
    /// fire.
    /// </summary>
    [Fact]
    public void APlayerGunDisabledAndEnabledAgainStillTurnsAndFires()
    {
        Boot();
        Arena.Duel(Arena.Shell<StraightShell>("Flak"));
        Fireable fireable = Player.GetComponent<Fireable>();
        fireable.enabled = false;
        fireable.enabled = true;

        EventManager.CameraYawChanged(30);
        EngineLoop.Frames(10);
        Assert.Equal(30f, fireable.Guns[0].transform.eulerAngles.y, 1);
        EventManager.FireInput();
        Assert.Single(Arena.Flying<StraightShell>());
    }

    /// <summary>
    /// The pitch of -7.5 lies inside the enemy's ±10 limit, yet the barrel must stay at 0 after the
    /// re-enable, because an enemy gun does not follow the player's camera.
    /// </summary>
    [Fact]
    public void AnEnemyGunEnabledAgainKeepsOffThePlayersCameraPitch()
    {
        Boot();
        Enemy enemy = Arena.Duel(Arena.Shell<StraightShell>("Flak"));
        Gun gun = enemy.GetComponent<Fireable>().Guns[0];
        gun.Barrels = new[] { Arena.Child(gun.gameObject, "Barrel") };
        gun.PitchLimit = new Vector2(-10, 10);
        enemy.gameObject.SetActive(false);
        enemy.gameObject.SetActive(true);

        EventManager.CameraPitchChanged(-7.5f);
        Assert.Equal(0f, gun.Barrels[0].transform.localEulerAngles.x);
    }

    /// <summary>
    /// The enemy is turned before any frame runs, that is before its Start, and its gun must still
    /// end up along the hull at 90.
    /// </summary>
    [Fact]
    public void AnEnemyTurnedAtSpawnKeepsItsGunAlongItsHull()
    {
        Boot();
        Arena.Build();
        Arena.Player();
        Enemy enemy = Arena.Enemy<Enemy>(new Vector3(0, 0, 100));
        enemy.transform.rotation = Quaternion.Euler(0, 90, 0);
        EngineLoop.Frames(30);
        Assert.Equal(90f, enemy.GetComponent<Fireable>().Guns[0].transform.eulerAngles.y, 1);
    }

    /// <summary>
    /// From the turned start of 20, a heading of 350 lies across the 0/360 seam, so the arc must
    /// wrap rather than be compared as raw angles.
    /// </summary>
    [Fact]
    public void AGunLimitedFromATurnedStartKeepsItsArcAcrossNorth()
    {
        Boot();
        Gun gun = Arena.Child(new GameObject("Hull"), "Turret").AddComponent<Gun>();
        gun.transform.localEulerAngles = new Vector3(0, 20, 0);
        gun.HasRotationLimit = true;
        gun.SetRotationLimit(new Vector2(-40, 40));
        EngineLoop.Frame();

        gun.Rotate(350);
        EngineLoop.Frames(10);
        Assert.Equal(350f, gun.transform.eulerAngles.y, 1);
        Assert.True(gun.CanAttack(0));
        // straight ahead of the hull lies within the arc too
        gun.Rotate(0);
        EngineLoop.Frame();
        Assert.True(gun.CanAttack(0));
    }

    /// <summary>
    /// The curve rises to 1 at mid-flight and falls back to 0. The loop stops early once the shell
    /// is pooled, and the last position read is where it landed on the player at the origin.
    /// </summary>
    [Fact]
    public void TrajectoryShellArcsOntoItsAimPointAndReturnsToThePool()
    {
        Boot();
        GameObject arc = Arena.Shell<TrajectoryShell>("Arc");
        arc.GetComponent<TrajectoryShell>().CloseDistanceTrajectory = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0));
        Arena.Attack(Arena.Duel(arc), Player);

        TrajectoryShell shell = Arena.Flying<TrajectoryShell>().Single();
        float top = 0;
        for (int i = 0; i < 30 && shell.gameObject.activeSelf; i++)
        {
            EngineLoop.Frame();
            top = Mathf.Max(top, shell.transform.position.y);
        }
        Assert.False(shell.gameObject.activeSelf);
        Assert.Equal(0f, shell.transform.position.x, 2);
        Assert.Equal(0f, shell.transform.position.z, 2);
        // The recorded peak is the highest y seen over the frames stepped.
        Assert.True(top > 15);
    }

    // A PathShell asset whose authored arc is 20 long, 10 high, flown in a second.
    static GameObject Lob()
    {
        // The shell drives its flight from a DOTweenPath on the same object, whose waypoints are
        // the authored arc.
        GameObject lob = Arena.Prefab("Lob", typeof(Rigidbody), typeof(DOTweenPath), typeof(PathShell));
        PathShell path = lob.GetComponent<PathShell>();
        path.Path = lob.GetComponent<DOTweenPath>();
        path.Path.wps.AddRange(new[] { Vector3.zero, new Vector3(10, 10, 0), new Vector3(20, 0, 0) });
        // baseDistance and baseDuration give the length and time the waypoints were authored for,
        // and the shell scales from them.
        path.baseDistance = 20;
        path.baseDuration = 1;
        return Arena.Asset(lob);
    }

    /// <summary>
    /// The target is 100 away, five times baseDistance 20; a 10 high arc stretched the same way
    /// would top out near 50, above the asserted 40. The shell stays active at the landing point
    /// before returning to the pool.
    /// </summary>
    [Fact]
    public void PathShellStretchesItsAuthoredArcToTheTarget()
    {
        Boot();
        Arena.Attack(Arena.Duel(Lob()), Player);

        PathShell shell = Arena.Flying<PathShell>().Single();
        float top = 0;
        for (int i = 0; i < 260; i++)
        {
            EngineLoop.Frame();
            top = Mathf.Max(top, shell.transform.position.y);
        }
        Assert.True(top > 40);
        Assert.Equal(0f, shell.transform.position.x, 1);
        Assert.Equal(0f, shell.transform.position.z, 0);
        Assert.True(shell.gameObject.activeSelf);
        EngineLoop.Frames(250);
        Assert.False(shell.gameObject.activeSelf);
    }

    /// <summary>
    /// The shooter stands 60 units up, and the shell must still come down on the player's x and z.
    /// </summary>
    [Fact]
    public void PathShellFiredFromAHillStillLandsOnTheTarget()
    {
        Boot();
        Enemy enemy = Arena.Duel(Lob());
        enemy.transform.position = new Vector3(0, 60, 100);
        Arena.Attack(enemy, Player);

        PathShell shell = Arena.Flying<PathShell>().Single();
        EngineLoop.Frames(260);
        Assert.Equal(0f, shell.transform.position.x, 1);
        Assert.Equal(0f, shell.transform.position.z, 0);
    }

    /// <summary>
    /// The three bullets start inactive inside the burst. A bullet hitting the player takes its
    /// armour of 65 down by the enemy's 30 to 35, and the burst object lasts until its last bullet
    /// is spent.
    /// </summary>
    [Fact]
    public void MachineGunFireSendsItsBurstOneBulletAtATimeAndLeavesWhenAllAreSpent()
    {
        Boot();
        GameObject burst = Arena.Prefab("Burst", typeof(MachineGunFire));
        MachineGunFire fire = burst.GetComponent<MachineGunFire>();
        fire.burstFire = new MachineGunBullet[3];
        for (int i = 0; i < 3; i++)
        {
            GameObject bullet = Arena.Child(burst, "Bullet" + i);
            bullet.SetActive(false);
            bullet.AddComponent<Rigidbody>();
            Arena.Child(bullet, "Flash").AddComponent<ParticleSystem>();
            fire.burstFire[i] = bullet.AddComponent<MachineGunBullet>();
            fire.burstFire[i].DestroyFX = Arena.Asset(Arena.Prefab("Dust", typeof(ParticleSystem)));
        }
        Arena.Attack(Arena.Duel(Arena.Asset(burst)), Player);
        // The ground is a plain collider made after firing, used only as something for the bullets
        // to hit.
        BoxCollider ground = Arena.Scene<BoxCollider>("Ground");

        Assert.Single(Arena.Flying<MachineGunBullet>());
        EngineLoop.Frames(16);
        MachineGunBullet[] bullets = Arena.Flying<MachineGunBullet>();
        Assert.Equal(3, bullets.Length);
        Arena.Hit(bullets[0], Player);
        Assert.Equal(35f, Player.GetComponent<Health>().CurrentHealth);
        Vector3 at = bullets[1].transform.position;
        Arena.Hit(bullets[1], ground);
        // The dust effect appears where the bullet was when it struck.
        Assert.Equal(at, Arena.Flying<ParticleSystem>().Single(p => p.name.StartsWith("Dust")).transform.position);
        Assert.Single(Arena.Flying<MachineGunFire>());
        Arena.Hit(bullets[2], ground);
        Assert.Empty(Arena.Flying<MachineGunFire>());
    }

    /// <summary>
    /// The torpedo launcher fires the Flak shell, and one click sends three of them. Two quick
    /// missile clicks with a stock of 1 give one missile and leave the stock at 0.
    /// </summary>
    [Fact]
    public void MissileAndTorpedoSpecialsLaunchWhenTheirStockIsSpent()
    {
        Boot();
        Arena.Build();
        GameObject missile = Arena.Prefab("Missile", typeof(Rigidbody), typeof(HomingProjectile));
        missile.GetComponent<HomingProjectile>().RotationSpeed = 50;
        Arena.SetShell(ProjectileType.HomingMissile, Arena.Asset(missile));
        Arena.Player(go =>
        {
            Arena.Launcher(go, SpecialType.Missile, ProjectileType.HomingMissile);
            Arena.Launcher(go, SpecialType.Torpedo, ProjectileType.FlakCannon);
        });
        // The enemy stands off to the side, so the missile has to turn to face it.
        Enemy enemy = Arena.Enemy<Enemy>(new Vector3(100, 0, 100));
        EngineLoop.Frames(2);
        Account.Instance.SpecialPowerAmounts[SpecialType.Missile] = 1;
        Account.Instance.SpecialPowerAmounts[SpecialType.Torpedo] = 1;

        EventManager.SpecialClicked(SpecialType.Torpedo, 1);
        StraightShell[] torpedoes = Arena.Flying<StraightShell>();
        Assert.Equal(3, torpedoes.Length);
        Assert.All(torpedoes, t => Assert.Equal(87f, t.damage));

        EventManager.SpecialClicked(SpecialType.Missile, 1);
        EventManager.SpecialClicked(SpecialType.Missile, 1);
        HomingProjectile m = Arena.Flying<HomingProjectile>().Single();
        Assert.Equal(0, Stock(SpecialType.Missile));
        EngineLoop.Frames(115);
        // A dot product above 0.99 means the missile points within about 8 degrees of the enemy.
        Assert.True(Vector3.Dot(m.transform.forward, (enemy.transform.position - m.transform.position).normalized) > 0.99f);

        enemy.GetComponent<Health>().TakeDamage(1000);
        // Once its target dies, the missile returns to the pool on the next frame.
        EngineLoop.Frame();
        Assert.False(m.gameObject.activeSelf);
    }

    /// <summary>
    /// With no enemy in the scene, the missile has to be pooled within 115 frames.
    /// </summary>
    [Fact]
    public void AHomingMissileWithNoEnemyToFindGoesBackToThePool()
    {
        Boot();
        Arena.Build();
        Arena.SetShell(ProjectileType.HomingMissile, Arena.Asset(Arena.Prefab("Missile", typeof(Rigidbody), typeof(HomingProjectile))));
        Arena.Player(go => Arena.Launcher(go, SpecialType.Missile, ProjectileType.HomingMissile));
        EngineLoop.Frames(2);
        Account.Instance.SpecialPowerAmounts[SpecialType.Missile] = 1;

        EventManager.SpecialClicked(SpecialType.Missile, 1);
        HomingProjectile m = Arena.Flying<HomingProjectile>().Single();
        EngineLoop.Frames(115);
        Assert.False(m.gameObject.activeSelf);
    }

    /// <summary>
    /// The turret only fires after SpecialTurreFire. A grenade of 60 leaves the enemy on 40 and
    /// bursts into five clusters of 30. A press during the cooldown adds nothing, and a press after
    /// the cooldown adds one grenade.
    /// </summary>
    [Fact]
    public void SpecialTurretFiresGrenadesAtTheNearestEnemyDuringItsWindowThenCoolsDown()
    {
        Boot();
        Arena.Build();
        GameObject grenade = Arena.Prefab("Grenade", typeof(Rigidbody), typeof(TurretGrenade));
        grenade.GetComponent<TurretGrenade>().GrenadeClusterPrefab = Arena.Shell<TurretGrenadeCluster>("Cluster");
        Arena.Turret(TurretType.GrenadeLauncher_1, Arena.Asset(grenade), 1);
        Arena.Player();
        Enemy enemy = Arena.Enemy<Enemy>(new Vector3(0, 0, 100));
        EngineLoop.Frames(60);
        Assert.Empty(Arena.Flying<TurretGrenade>());

        EventManager.SpecialTurreFire();
        EngineLoop.Frame();
        TurretGrenade shot = Arena.Flying<TurretGrenade>().Single();
        Assert.Equal(60f, shot.damage);
        Arena.Hit(shot, enemy);
        Assert.Equal(40f, enemy.GetComponent<Health>().CurrentHealth);
        TurretGrenadeCluster[] clusters = Arena.Flying<TurretGrenadeCluster>();
        Assert.Equal(5, clusters.Length);
        Assert.All(clusters, c => Assert.Equal(30f, c.damage));

        EngineLoop.Frames(150);
        // The count of active grenades after the window is used as a baseline, because later
        // presses are judged by how far they move it.
        int fired = Arena.Flying<TurretGrenade>().Length;
        Assert.InRange(fired, 1, 3);
        EventManager.SpecialTurreFire();
        EngineLoop.Frames(200);
        Assert.Equal(fired, Arena.Flying<TurretGrenade>().Length);
        EngineLoop.Frames(60);
        EventManager.SpecialTurreFire();
        EngineLoop.Frame();
        Assert.Equal(fired + 1, Arena.Flying<TurretGrenade>().Length);
    }

    /// <summary>
    /// Two barrels fire in turn, the second within 10 frames. After the target moves, the first
    /// rocket turns to face it and reaches a speed of 20 from its starting 10.
    /// </summary>
    [Fact]
    public void RocketTurretFiresItsBarrelsInTurnAndTheRocketsSteerOntoTheTarget()
    {
        Boot();
        Arena.Build();
        GameObject rocket = Arena.Prefab("Rocket", typeof(Rigidbody), typeof(TurretRocket));
        rocket.GetComponent<TurretRocket>().RotationSpeed = 50;
        rocket.GetComponent<TurretRocket>().Speed = 10;
        Arena.Turret(TurretType.HomingRocket_1, Arena.Asset(rocket), 2);
        Arena.Player();
        Enemy enemy = Arena.Enemy<Enemy>(new Vector3(0, 0, 100));
        EngineLoop.Frames(60);

        EventManager.SpecialTurreFire();
        EngineLoop.Frame();
        TurretRocket first = Arena.Flying<TurretRocket>().Single();
        Assert.Equal(30f, first.damage);
        EngineLoop.Frames(10);
        Assert.Equal(2, Arena.Flying<TurretRocket>().Length);

        enemy.transform.position = new Vector3(80, 0, 60);
        EngineLoop.Frames(50);
        Assert.True(Vector3.Dot(first.transform.forward, (enemy.transform.position - first.transform.position).normalized) > 0.99f);
        Assert.Equal(20f, first.Speed, 1);
    }

    /// <summary>
    /// The enemy is moved 400 away after the first rocket; the second rocket must still carry the
    /// same 30 damage as the first.
    /// </summary>
    [Fact]
    public void ARocketFiredAfterTheTurretLostItsTargetCarriesThisVolleysDamage()
    {
        Boot();
        Arena.Build();
        Arena.Turret(TurretType.HomingRocket_1, Arena.Asset(Arena.Prefab("Rocket", typeof(Rigidbody), typeof(TurretRocket))), 2);
        Arena.Player();
        Enemy enemy = Arena.Enemy<Enemy>(new Vector3(0, 0, 100));
        EngineLoop.Frames(60);

        EventManager.SpecialTurreFire();
        EngineLoop.Frame();
        enemy.transform.position = new Vector3(0, 0, 400);
        EngineLoop.Frames(10);
        TurretRocket[] rockets = Arena.Flying<TurretRocket>();
        Assert.Equal(2, rockets.Length);
        Assert.All(rockets, r => Assert.Equal(30f, r.damage));
    }

    /// <summary>
    /// The airstrike needs a locked target. A click without one spends nothing and sends no plane,
    /// while a click after TargetChanged spends the stock and sends a plane that drops a 600-damage
    /// missile.
    /// </summary>
    [Fact]
    public void AirstrikeSendsAPlaneThatDropsAHomingMissileOnTheLockedTarget()
    {
        Boot();
        Arena.Build();
        GameObject missile = Arena.Prefab("AirMissile", typeof(Rigidbody), typeof(HomingAirstrike));
        Arena.SetShell(ProjectileType.HomingMissile, Arena.Asset(missile));
        GameObject plane = Arena.Prefab("Plane", typeof(AirCraftController), typeof(BehaviorTree), typeof(HomingMissileDrop));
        // The tree variable is named "Target", so the root task's SharedTransform named "Target"
        // binds to it.
        plane.GetComponent<BehaviorTree>().SetVariable("Target", new SharedTransform());
        plane.GetComponent<BehaviorTree>().RootTask = new TurnToTarget { Target = new SharedTransform { Name = "Target" } };
        Arena.Scene<AirstrikeSpawner>("Airstrike").AircraftPrefab = Arena.Asset(plane);
        Arena.Player();
        Enemy enemy = Arena.Enemy<Enemy>(new Vector3(0, 0, 100));
        EngineLoop.Frames(2);
        Account.Instance.SpecialPowerAmounts[SpecialType.Airstrike] = 1;

        EventManager.SpecialClicked(SpecialType.Airstrike, 1);
        Assert.Equal(1, Stock(SpecialType.Airstrike));
        Assert.Null(Object.FindObjectOfType<AirCraftController>());

        // 150 frames pass to show that no plane appears on its own.
        EngineLoop.Frames(150);
        EventManager.TargetChanged(enemy.transform);
        EventManager.SpecialClicked(SpecialType.Airstrike, 1);
        Assert.Equal(0, Stock(SpecialType.Airstrike));
        HomingMissileDrop drop = Object.FindObjectOfType<HomingMissileDrop>();
        // Capped at 1000 frames, so the test fails instead of hanging if the plane never fires.
        for (int i = 0; i < 1000 && !drop.IsFiring; i++) EngineLoop.Frame();
        HomingAirstrike strike = Arena.Flying<HomingAirstrike>().Single();
        Assert.Equal(600f, strike.damage);
        Assert.True((drop.transform.position - enemy.transform.position).magnitude < 80);

        Arena.Hit(strike, enemy);
        Assert.False(enemy.GetComponent<Health>().IsAlive());
    }

    /// <summary>
    /// A stock of 2 clicked twice in one frame spends only one. The damage after 10 frames must lie
    /// between 79.12 (100 - 174 × 0.12) and 86.08 (100 - 174 × 0.08) and stays put once hits stop.
    /// The flames are out after 500 frames in all.
    /// </summary>
    [Fact]
    public void FlamethrowerBurnsForTenSecondsAndDamagesWhileItsParticlesKeepHitting()
    {
        Boot();
        Arena.Build();
        GameObject flame = Arena.Prefab("Flame", typeof(ParticleSystem), typeof(AudioSource), typeof(FlamethrowerCollision));
        flame.GetComponent<FlamethrowerCollision>().ImpactEffectPrefab = Arena.Asset(Arena.Prefab("Impact", typeof(ParticleSystem), typeof(AudioSource)));
        flame.GetComponent<FlamethrowerCollision>().ImpactAudioClips = new[] { new AudioClip() };
        Arena.SetShell(ProjectileType.Flamethrower, Arena.Asset(flame));
        Arena.Player();
        Enemy enemy = Arena.Enemy<Enemy>(new Vector3(0, 0, 100));
        EngineLoop.Frames(2);
        Account.Instance.SpecialPowerAmounts[SpecialType.Flamethrower] = 2;
        FlamethrowerCollision burner = Object.FindObjectOfType<FlamethrowerCollision>();
        ParticleSystem flames = burner.GetComponent<ParticleSystem>();

        EventManager.SpecialClicked(SpecialType.Flamethrower, 1);
        EventManager.SpecialClicked(SpecialType.Flamethrower, 1);
        Assert.True(flames.isPlaying);
        Assert.Equal(1, Stock(SpecialType.Flamethrower));

        GameObject hull = enemy.GetComponentInChildren<Collider>().gameObject;
        // The collision event is placed at (0, 1, 99) on the enemy's collider, and the impact
        // effect is later expected at that exact point.
        flames.SetCollisionEvents(hull, new ParticleCollisionEvent(new Vector3(0, 1, 99)));
        burner.SendMessage("OnParticleCollision", hull);
        EngineLoop.Frames(10);
        Health health = enemy.GetComponent<Health>();
        Assert.InRange(health.CurrentHealth, 100 - 174 * 0.12f, 100 - 174 * 0.08f);
        float burnt = health.CurrentHealth;
        EngineLoop.Frames(10);
        Assert.Equal(burnt, health.CurrentHealth);
        Assert.Contains(Arena.Flying<AudioSource>(), a => a.name.StartsWith("Impact") && a.transform.position == new Vector3(0, 1, 99));

        EngineLoop.Frames(480);
        Assert.False(flames.isPlaying);
    }

    /// <summary>
    /// A click widens the field of view past 70 and disables the button. The view is back at 60 by
    /// frame 65, and the button is usable again by frame 265.
    /// </summary>
    [Fact]
    public void BoostButtonBoostsOnceThenWaitsForItsResetTime()
    {
        Boot();
        CameraFx fx = Arena.Scene<Camera>("Camera").gameObject.AddComponent<CameraFx>();
        fx.BoostCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0));
        GameObject go = new GameObject("Boost");
        go.SetActive(false);
        WelbeVel.UI.UIButton button = go.AddComponent<WelbeVel.UI.UIButton>();
        go.AddComponent<BoostButton>();
        go.SetActive(true);
        EngineLoop.Frame();

        // The click is sent directly with no event system behind it.
        button.OnPointerClick(new UnityEngine.EventSystems.PointerEventData(null));
        EngineLoop.Frames(25);
        Assert.True(fx.GetComponent<Camera>().fieldOfView > 70);
        Assert.False(button.Interactable);
        EngineLoop.Frames(40);
        Assert.Equal(60f, fx.GetComponent<Camera>().fieldOfView);
        EngineLoop.Frames(200);
        Assert.True(button.Interactable);
    }

    /// <summary>
    /// A second hit on a dead enemy raises no second death. Each kill adds the reward of 3 to
    /// UnitsDestroyed (3, then 6). The enemy is destroyed on the next frame, while the ally's wreck
    /// lasts between 400 and 450 frames.
    /// </summary>
    [Fact]
    public void KilledEnemiesAndAlliesDieOnceCountTheirRewardAndLeaveAWreck()
    {
        Boot();
        Enemy enemy = Arena.Duel(Arena.Shell<StraightShell>("Flak"));
        AllyShip ally = Arena.Enemy<AllyShip>(new Vector3(50, 0, 0), TankType.Tank1);
        EngineLoop.Frames(2);
        // The ally is given a material with no shader as its wreck material.
        ally.GetComponent<AllyHealth>().DestroyMaterial = new Material((Shader)null);
        Health health = enemy.GetComponent<Health>();
        int deaths = 0;
        health.OnDeath += () => deaths++;

        health.TakeDamage(100);
        health.TakeDamage(5);
        Assert.Equal(1, deaths);
        Assert.Equal(3, GameStats.Instance.UnitsDestroyed);
        Assert.False(enemy.enabled);
        Assert.All(enemy.GetComponents<Fireable>(), f => Assert.False(f.enabled));
        // Because && binds tighter than ||, this counts explosions at the enemy's spot together
        // with any particle system that is playing.
        Assert.Equal(2, Arena.Flying<ParticleSystem>().Count(p => p.name.StartsWith("Explosion") && p.transform.position == enemy.transform.position || p.isPlaying));
        EngineLoop.Frame();
        // Unity's overloaded equality makes a destroyed object compare equal to null.
        Assert.True(enemy == null);

        ally.GetComponent<Health>().TakeDamage(500);
        Assert.Equal(6, GameStats.Instance.UnitsDestroyed);
        EngineLoop.Frames(400);
        Assert.False(ally == null);
        EngineLoop.Frames(50);
        Assert.True(ally == null);
    }

    /// <summary>
    /// 13 damage from 65 leaves 52, a share of 0.8. Repair refills to 65 and a share of 1, but a
    /// second repair with no stock leaves 52. Only the first of two lethal hits reports the kill.
    /// </summary>
    [Fact]
    public void PlayerHealthReportsItsShareRepairRefillsItAndDeathKillsThePlayer()
    {
        Boot();
        Arena.Build();
        Arena.Player();
        EngineLoop.Frames(2);
        PlayerHealth health = Player.GetComponent<PlayerHealth>();
        float share = -1;
        int killed = 0;
        EventManager.GenericDelegate<float> onShare = f => share = f;
        EventManager.Event onKilled = () => killed++;
        EventManager.OnPlayerHealthChanged += onShare;
        EventManager.OnPlayerKilled += onKilled;
        // The handlers are on static events, so finally removes them even when an assert fails and
        // keeps them out of later tests.
        try
        {
            health.TakeDamage(13);
            Assert.Equal(0.8f, share, 3);
            Assert.Equal(13, GameStats.Instance.DamageCost);

            Account.Instance.SpecialPowerAmounts[SpecialType.Repair] = 1;
            EventManager.SpecialClicked(SpecialType.Repair, 1);
            Assert.Equal(65f, health.CurrentHealth);
            Assert.Equal(1f, share);
            health.TakeDamage(13);
            EventManager.SpecialClicked(SpecialType.Repair, 1);
            Assert.Equal(52f, health.CurrentHealth);

            health.TakeDamage(100);
            health.TakeDamage(100);
            Assert.Equal(1, killed);
            Assert.All(Player.GetComponents<Fireable>(), f => Assert.False(f.enabled));
            EngineLoop.Frame();
            Assert.True(Player == null);
        }
        finally
        {
            EventManager.OnPlayerHealthChanged -= onShare;
            EventManager.OnPlayerKilled -= onKilled;
        }
    }

    /// <summary>
    /// Setting health to 0 raises no death, but damage at 0 does. The prop swaps to its wreck,
    /// plays its dust and fires, shows one explosion, and after a heal it can die a second time.
    /// </summary>
    [Fact]
    public void DestructiblePropsSwapToTheirWreckLightTheirFiresAndCanDieAgainOnceRecovered()
    {
        Boot();
        Arena.Build();
        GameObject bridge = new GameObject("Bridge");
        bridge.SetActive(false);
        DestructiblePropHealth prop = bridge.AddComponent<DestructiblePropHealth>();
        prop.PropAlive = Arena.Child(bridge, "Alive");
        prop.PropDestroyed = Arena.Child(bridge, "Wreck");
        Arena.Child(prop.PropAlive, "Dust").AddComponent<ParticleSystem>();
        PlayDeathFX fire = Arena.Child(bridge, "Fire").AddComponent<PlayDeathFX>();
        fire.fire = new[] { Arena.Child(fire.gameObject, "Flames").AddComponent<ParticleSystem>() };
        bridge.SetActive(true);
        EngineLoop.Frame();
        // One frame after activation, the fire's particle object is hidden until a death.
        Assert.False(fire.fire[0].gameObject.activeSelf);
        int deaths = 0;
        prop.OnDeath += () => deaths++;

        prop.SetHealth(0);
        Assert.Equal(0, deaths);
        prop.Damage(10);
        Assert.Equal(1, deaths);
        Assert.False(prop.PropAlive.activeSelf);
        Assert.True(prop.PropDestroyed.activeSelf);
        Assert.True(prop.PropAlive.GetComponentInChildren<ParticleSystem>(true).isPlaying);
        Assert.True(fire.fire[0].gameObject.activeSelf && fire.fire[0].isPlaying);
        Assert.Single(Arena.Flying<ParticleSystem>(), p => p.name.StartsWith("Explosion") && p.transform.position == bridge.transform.position);

        prop.RecoverHealth(50);
        prop.TakeDamage(50);
        Assert.Equal(2, deaths);
    }

    [Fact]
    public void AShipOfNoMeasuredSizeStillSinksOnItsSideToTheEnd()
    {
        Boot();
        GameObject hull = new GameObject("Hull");
        hull.AddComponent<Ship>();
        ShipDeath death = hull.AddComponent<ShipDeath>();
        EngineLoop.Frames(2);
        bool done = false;

        Random.InitState(1); // sinks on its side, with no pitch
        death.DoDeath(() => done = true);
        // Capped at 5000 frames so the test fails rather than hangs if the callback never comes.
        for (int i = 0; i < 5000 && !done; i++) EngineLoop.Frame();
        Assert.True(done);
    }

    /// <summary>
    /// Health sits on the unit's root, while the visibility listener sits on its child "Model".
    /// </summary>
    static IsShipVisibleListener Unit(string name)
    {
        GameObject unit = new GameObject(name);
        unit.AddComponent<Health>();
        return Arena.Child(unit, "Model").AddComponent<IsShipVisibleListener>();
    }

    /// <summary>
    /// The first model A shows goes back to the pool when A swaps, and B then receives that same
    /// instance; after that, visibility changes on it must reach B alone.
    /// </summary>
    [Fact]
    public void ShipModelsSwappedOnVisibilityGoBackToThePoolWithoutTheirListener()
    {
        Boot();
        Arena.Build();
        GameObject model = Arena.Asset(Arena.Prefab("Ship", typeof(IsShipVisible)));
        GameObject placeholder = Arena.Asset(Arena.Prefab("Placeholder", typeof(IsShipVisible)));
        IsShipVisibleListener a = Unit("A");
        IsShipVisibleListener b = Unit("B");
        EngineLoop.Frame();

        a.SetShipPrefabs(model, placeholder, null);
        IsShipVisible first = a.GetComponentInChildren<IsShipVisible>();
        first.OnBecameVisible();
        IsShipVisible shown = a.GetComponentInChildren<IsShipVisible>();
        b.SetShipPrefabs(model, placeholder, null);
        Assert.Same(first, b.GetComponentInChildren<IsShipVisible>());
        shown.OnBecameInvisible();
        Assert.False(a.VisibilityState);

        // the placeholder now stands for B alone
        first.OnBecameVisible();
        Assert.True(b.VisibilityState);
        Assert.False(a.VisibilityState);
    }

    [Fact]
    public void ExhaustSmokeIsCountedAndReportedAcrossEveryExhaust()
    {
        Boot();
        // Sets a private instance field by its name through reflection.
        System.Action<object, string, object> field = (o, name, value) =>
            o.GetType().GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(o, value);
        GameObject smoke = Arena.Asset(Arena.Prefab("Smoke", typeof(ParticleSystem), typeof(PoolableEffect)));
        GameObject car = new GameObject("Car");
        car.SetActive(false);
        PoolableEffectHandler[] exhausts = new PoolableEffectHandler[2];
        for (int i = 0; i < 2; i++)
        {
            exhausts[i] = Arena.Child(car, "Exhaust" + i).AddComponent<PoolableEffectHandler>();
            // Each exhaust gets its own queue pool holding one smoke effect.
            field(exhausts[i], "_pool", Arena.Child(car, "Pool" + i).AddComponent<WelbeVel.Pool.Impl.QueuePool>());
            field(exhausts[i], "_prefab", smoke.GetComponent<PoolableEffect>());
            field(exhausts[i], "_capacity", 1);
        }
        CarEffects effects = car.AddComponent<CarEffects>();
        field(effects, "_exhaustSmokes", exhausts);
        car.SetActive(true);
        Assert.False(effects.IsPlaying(CarEffects.EffectType.ExhaustSmoke));

        effects.Play(CarEffects.EffectType.ExhaustSmoke);
        EngineLoop.Frame();
        // Both exhausts play their one smoke, giving 2 alive after a frame.
        Assert.Equal(2, effects.GetCountAlive(CarEffects.EffectType.ExhaustSmoke));
        Assert.True(effects.IsPlaying(CarEffects.EffectType.ExhaustSmoke));
    }
}
