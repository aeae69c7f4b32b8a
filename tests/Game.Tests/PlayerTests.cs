/*
 * Builds a battle scene in code and steps it frame by frame to check the walking player mech, its
 * camera and controls, tank track scrolling, camera effects, the shop camera and pickup drops.
 * PlayerWorld holds the builders. Catalogue fills Database, Spawn builds the camera, the controls
 * and a spawner that creates the player, and Pickups adds the managers and one prefab per pickup
 * type. Its static fields keep the pieces a test later steers or reads. Every test calls Boot
 * first, and each test that spawns or drops pickups calls Catalogue before that, because the ship
 * and the pickups are looked up in Database.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityStandardAssets.CrossPlatformInput;
using WelbeVel.Serialize;
using Xunit;

/// <summary>
/// The player's side of a battle scene as Unity would load it: catalogue entries in Database, the
/// game camera and touch controls, and the player prefab under a PlayerSpawner.
/// </summary>
public static class PlayerWorld
{
    /// <summary>
    /// Filled by Catalogue and shared through static fields, so a test can change a value after the
    /// catalogue is built (the second test raises CommanderSpeed) and before Spawn reads it.
    /// </summary>
    public static PlayerShipData Data;
    public static GameCamera Camera;
    /// <summary>
    /// Set by Spawn; tests push pointer, drag and mode events through these and read the camera's
    /// yaw and position.
    /// </summary>
    public static InputManager Controls;
    public static CustomJoystick Joystick;
    public static TouchPanel Touch;

    /// <summary>
    /// One walking ship "Mech" (one controllable gun slot, two tracks), its gun, the projectiles
    /// and a commander.
    /// </summary>
    public static void Catalogue()
    {
        // The figures below drive the stat checks: at upgrade level 5 speed is SpeedLvlMax 0.6
        // plus CommanderSpeed 0.5 times the commander's 0.2, which gives 0.7.
        Database db = Database.Instance;
        Data = ScriptableObject.CreateInstance<PlayerShipData>();
        Data.name = "MechData";
        Data.SpeedLvlMin = 0.2f;
        Data.SpeedLvlMax = 0.6f;
        Data.CommanderSpeed = 0.5f;
        Data.ArmorLvlMax = 0.5f;
        Data.CommanderArmor = 1f;
        Data.RewardMultiplier = 1.5f;

        GameObject ship = Prefab("Mech");
        ShipObject shipObject = ship.AddComponent<ShipObject>();
        shipObject.ShipData = Data;
        // A single controllable slot that can turn a full circle, so the spawned player gets
        // exactly one fireable with one gun.
        GunSlot slot = new GunSlot { SlotType = SlotType.MainGunsA1, Controllable = true };
        slot.Locations.Add(Child(ship, "GunMount").transform);
        slot.RotationLimit.Add(new Vector2(-180, 180));
        shipObject.GunSlots.Add(slot);
        ShipInfo info = ship.AddComponent<ShipInfo>();
        info.MeshRenderer = Child(ship, "Hull").AddComponent<MeshRenderer>();
        info.CameraPoint = Child(ship, "CameraPoint").transform;
        Child(ship, "Legs").AddComponent<Animator>();
        info.Tracks = new Renderer[] { Child(ship, "TrackL").AddComponent<MeshRenderer>(), Child(ship, "TrackR").AddComponent<MeshRenderer>() };
        // Both tracks start on one shared material; the track test reads each renderer's own
        // material to compare the two offsets.
        info.Tracks[0].sharedMaterial = info.Tracks[1].sharedMaterial = new Material((Shader)null);
        // Registered under the ship's name, which is the ID that SaveStats, Spawn and SpawnShip
        // use.
        db.Tanks.Add(new Database.Tank { ID = "Mech", Prefab = Asset(ship) });

        GameObject gun = Prefab("Gun");
        gun.AddComponent<Gun>().FirePositions = new[] { Child(gun, "Muzzle").transform };
        // The gun entry's ID is the ship data's name ("MechData"), not "Mech".
        db.Guns.Add(new Database.Gun { ID = Data.name, Prefab = Asset(gun) });
        // The order matters: index 2 is Flamethrower, and only that entry gets a shell prefab
        // below.
        foreach (ProjectileType type in new[] { ProjectileType.FlakCannon, ProjectileType.MachineGun, ProjectileType.Flamethrower })
        {
            db.Projectiles.Add(new Database.Projectile { Type = type, ProjectileData = ScriptableObject.CreateInstance<ProjectileData>() });
        }
        db.Projectiles[2].Shell = Asset(Prefab("Flames"));
        CommanderDataObject commander = ScriptableObject.CreateInstance<CommanderDataObject>();
        commander.Speed = 0.2f;
        commander.Armor = 0.1f;
        db.Commanders.Add(commander);
    }

    /// <summary>
    /// The battle scene's game camera and touch controls (touch panel, throttle paddles, joystick,
    /// auto), then the spawner that wakes with the walking player prefab.
    /// </summary>
    public static MechPlayer Spawn(Vector3 at)
    {
        // The camera and the controls are built before the spawner wakes, so the spawned player
        // can find them when it starts.
        GameObject cam = Prefab("GameCamera");
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        Camera = cam.AddComponent<GameCamera>();
        // A straight 0-to-1 yaw curve and no smoothing keep the camera's turns direct, which the
        // yaw checks rely on.
        Camera.YawCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
        Camera.useSmoothRotation = false;
        cam.SetActive(true);

        GameObject gui = Prefab("Controls");
        gui.AddComponent<Canvas>();
        Controls = gui.AddComponent<InputManager>();
        Controls.TouchControlsScreen = Child(gui, "TouchControls");
        Touch = Controls.TouchControlsScreen.AddComponent<TouchPanel>();
        // Index 1 is the joystick, which the third test expects to be shown by default; index 2 is
        // the Auto control.
        Controls.ThrottleControls = new[] { Child(gui, "Paddles"), Child(gui, "Joystick"), Child(gui, "Auto") };
        Joystick = Controls.ThrottleControls[1].AddComponent<CustomJoystick>();
        Joystick.stickMovement = Child(Joystick.gameObject, "Stick").transform;
        gui.SetActive(true);

        // The player is built inactive with all its components and then made into an asset. The
        // spawner instantiates it when it wakes.
        GameObject player = Prefab("Player");
        player.tag = "Player";
        player.AddComponent<Rigidbody>();
        player.AddComponent<CharacterController>();
        player.AddComponent<MechPlayer>().SpawnParent = Child(player, "Model").transform;
        player.AddComponent<PlayerHealth>().ExplosionParticlePrefab = Asset(Prefab("Explosion"));
        player.AddComponent<SetVehicleStats>();
        player.AddComponent<vp_FPPlayerEventHandler>();
        player.AddComponent<vp_FPController>();
        player.AddComponent<MechPlayerInput>();
        player.AddComponent<MechAnimtion>();

        GameObject spawner = Prefab("PlayerSpawner");
        spawner.transform.position = at;
        spawner.AddComponent<PlayerSpawner>().PlayerPrefab = Asset(player);
        spawner.SetActive(true);
        // One frame lets the spawner wake and create the player before the search below.
        EngineLoop.Frame();
        return Object.FindObjectOfType<MechPlayer>();
    }

    /// <summary>
    /// The scene's PickupManager and GameStats, and a pickup prefab of every type in the catalogue.
    /// </summary>
    public static void Pickups()
    {
        // Pickups needs these managers in the scene before any drop or touch.
        new GameObject("PickupManager").AddComponent<PickupManager>();
        new GameObject("GameStats").AddComponent<GameStats>();
        // One prefab per enum value, each named after its type and paying 0.5, so every type a
        // drop can pick has a catalogue entry.
        foreach (PickupType type in System.Enum.GetValues(typeof(PickupType)))
        {
            GameObject go = Prefab(type + "Pickup");
            Pickup pickup = go.AddComponent<Pickup>();
            pickup.Type = type;
            pickup.Value = 0.5f;
            Child(go, "Mesh");
            Database.Instance.Pickups.Add(new Database.Pickup { Type = type, Prefab = Asset(go) });
        }
    }

    /// <summary>
    /// Writes the default ship stats with every upgrade set to the given level, as XML under shipId
    /// + "_Stats". The spawned ship then loads them; without this call the second test sees a
    /// locked ship at level 0.
    /// </summary>
    public static void SaveStats(string shipId, int level)
    {
        ShipStats stats = CharacterShip.CreateDefaultShipsStats();
        stats.Upgrades.ForEach(x => x.Level = level);
        SecurePlayerPrefs.SetString(shipId + "_Stats", SerializeToString.XmlSerializeToString(stats));
    }

    /// <summary>
    /// Inactive, so components added afterwards do not get Awake until the caller has set their
    /// fields and switches the object on.
    /// </summary>
    public static GameObject Prefab(string name)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    /// <summary>
    /// Makes a prefab of an object built inactive; its copies wake active.
    /// </summary>
    public static GameObject Asset(GameObject go)
    {
        Resources.Register("Prefabs/" + go.name, go);
        go.SetActive(true);
        return go;
    }

    /// <summary>
    /// Passing false keeps the child's local position at zero under the parent.
    /// </summary>
    public static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }
}

public class PlayerTests : GameTest
{
    [Fact]
    public void SpawnerBuildsTheSavedShipAndTheJoystickWalksItWithTheCameraBehind()
    {
        Boot();
        PlayerWorld.Catalogue();
        PlayerWorld.SaveStats("Mech", 5);
        MechPlayer player = PlayerWorld.Spawn(new Vector3(0, 0, 10));

        // speed 0.6 + 0.5 * 0.2 from the commander; armour 0.5 + 0.1 gives 35 + 60 * 0.6
        Assert.Equal(0.7f * 0.35f, player.GetComponent<vp_FPController>().MotorAcceleration, 4);
        Assert.Equal(71f, player.GetComponent<PlayerHealth>().StartHealth, 3);
        Assert.Single(player.Fireables[0].Guns);
        Assert.Null(player.transform.parent);
        GameCamera cam = PlayerWorld.Camera;
        Assert.Same(player.GetComponentInChildren<ShipInfo>().CameraPoint, cam.playerCar);

        // A press straight up the stick walks the mech forward along +z with no sideways drift,
        // and the camera trails it by its distance.
        PlayerWorld.Joystick.OnPointerDown(new PointerEventData(null) { position = new Vector2(0, 80) });
        EngineLoop.Frames(50);
        Assert.True(player.transform.position.z > 15f);
        Assert.Equal(0f, player.transform.position.x, 3);
        Assert.Equal(cam.playerCar.position.z - cam.distance, cam.transform.position.z, 2);

        // After release the mech must come to rest within 50 frames; the next 10 frames check that
        // it has stopped.
        PlayerWorld.Joystick.OnPointerUp(new PointerEventData(null));
        EngineLoop.Frames(50);
        float stopped = player.transform.position.z;
        EngineLoop.Frames(10);
        Assert.Equal(stopped, player.transform.position.z, 2);

        // a lock-on swings the camera, and the mech with it, towards the target until released
        GameObject target = new GameObject("Target");
        // The target is 100 units along +x, so the camera should swing to a yaw near 90 degrees.
        target.transform.position = player.transform.position + new Vector3(100, 0, 0);
        EventManager.TargetLocked(target.transform);
        EngineLoop.Frames(200);
        Assert.InRange(cam.transform.eulerAngles.y, 80f, 90f);
        Assert.InRange(Mathf.DeltaAngle(cam.transform.eulerAngles.y, player.transform.eulerAngles.y), -1f, 1f);
        // Releasing the lock should leave the camera where it is, not swing it back.
        EventManager.TargetLocked(null);
        float yaw = cam.transform.eulerAngles.y;
        EngineLoop.Frames(50);
        Assert.Equal(yaw, cam.transform.eulerAngles.y, 1);
    }

    [Fact]
    public void WithNothingSavedTheShipStartsLockedAtLevelZeroAndTheCommanderBonusIsCapped()
    {
        Boot();
        PlayerWorld.Catalogue();
        // A commander bonus of 5 × 0.2 on top of SpeedLvlMin 0.2 would exceed 1. The test expects
        // the speed factor capped at 1, so the acceleration stays at 0.35.
        PlayerWorld.Data.CommanderSpeed = 5f;
        MechPlayer player = PlayerWorld.Spawn(Vector3.zero);

        Assert.False(player.ShipStats.Unlocked);
        Assert.All(player.ShipStats.Upgrades, x => Assert.Equal(0, x.Level));
        Assert.Equal(0.35f, player.GetComponent<vp_FPController>().MotorAcceleration, 4);
        // With nothing saved the armour comes only from CommanderArmor 1 × 0.1.
        Assert.Equal(35f + 60f * 0.1f, player.GetComponent<PlayerHealth>().StartHealth, 3);
    }

    [Fact]
    public void KeysButtonsTouchAndTiltSteerTheMechAndTheCamera()
    {
        Boot();
        PlayerWorld.Catalogue();
        MechPlayer player = PlayerWorld.Spawn(Vector3.zero);
        InputManager controls = PlayerWorld.Controls;
        Assert.True(controls.ThrottleControls[1].activeSelf);

        // Switching to Auto hides the joystick, shows the Auto control and stores the choice on
        // the account.
        EventManager.SetMovementControl((int)ThrottleType.Auto);
        Assert.False(controls.ThrottleControls[1].activeSelf);
        Assert.True(controls.ThrottleControls[2].activeSelf);
        Assert.Equal(ThrottleType.Auto, Account.Instance.MovementControls);

        // Forward axis plus the left toggle move the mech forward and to the left, and the legs'
        // animator gets RotationSide −1.
        Input.SetAxis("Vertical", 1);
        controls.ToggleLeft(true);
        EngineLoop.Frames(50);
        Assert.True(player.transform.position.z > 2f && player.transform.position.x < -2f);
        Assert.Equal(-1f, player.GetComponentInChildren<Animator>().GetFloat("RotationSide"));

        // a drag on the touch panel turns the camera, and the mech turns with it
        float yaw = PlayerWorld.Camera.yaw;
        PlayerWorld.Touch.OnDrag(new PointerEventData(null) { delta = new Vector2(50, 0) });
        EngineLoop.Frames(100);
        Assert.True(PlayerWorld.Camera.yaw > yaw + 20f);
        Assert.InRange(Mathf.DeltaAngle(PlayerWorld.Camera.transform.eulerAngles.y, player.transform.eulerAngles.y), -1f, 1f);

        // tilt hides the touch controls and steers the camera by the device's roll
        EventManager.SetCameraControl((int)ControlType.Tilt);
        Assert.False(controls.TouchControlsScreen.activeSelf);
        // A roll of −0.5 lowers the yaw by more than 10 degrees within 10 frames.
        Input.SetAcceleration(new Vector3(-0.5f, 0, 0));
        yaw = PlayerWorld.Camera.yaw;
        EngineLoop.Frames(10);
        Assert.True(PlayerWorld.Camera.yaw < yaw - 10f);
    }

    [Fact]
    public void WithTheTouchControlsHiddenTheCameraHoldsItsYaw()
    {
        Boot();
        PlayerWorld.Catalogue();
        PlayerWorld.Spawn(Vector3.zero);
        // Hiding the touch screen alone must stop any yaw drift over 50 frames.
        PlayerWorld.Controls.TouchControlsScreen.SetActive(false);

        float yaw = PlayerWorld.Camera.yaw;
        EngineLoop.Frames(50);
        Assert.Equal(yaw, PlayerWorld.Camera.yaw, 1);
    }

    [Fact]
    public void MechLegsTurnTowardsABackwardWalkOnEitherSide()
    {
        Boot();
        PlayerWorld.Catalogue();
        MechPlayer player = PlayerWorld.Spawn(Vector3.zero);

        // back-right mirrors back-left (issue 9, slip 7)
        PlayerWorld.Joystick.OnPointerDown(new PointerEventData(null) { position = new Vector2(-80, -80) });
        EngineLoop.Frames(300);
        Assert.Equal(45f, Mathf.DeltaAngle(0, player.SpawnParent.localEulerAngles.y), 0);

        PlayerWorld.Joystick.OnDrag(new PointerEventData(null) { position = new Vector2(80, -80) });
        EngineLoop.Frames(300);
        Assert.Equal(-45f, Mathf.DeltaAngle(0, player.SpawnParent.localEulerAngles.y), 0);
    }

    [Fact]
    public void TankTracksScrollWithTheDriveAndTheOuterTrackLeadsALeftTurn()
    {
        Boot();
        PlayerWorld.Catalogue();
        // A drive vehicle with tracks and no player: SpawnShip builds the Mech from the catalogue,
        // and TrackMovement scrolls the track materials it finds on ShipInfo.
        GameObject tank = new GameObject("Tank");
        EVP.VehicleController drive = tank.AddComponent<EVP.VehicleController>();
        tank.AddComponent<TrackMovement>();
        tank.AddComponent<CharacterShip>().SpawnShip("Mech");
        Renderer[] tracks = tank.GetComponentInChildren<ShipInfo>().Tracks;
        // x holds the left track's texture offset and y the right track's.
        System.Func<Vector2> offsets = () => new Vector2(tracks[0].material.mainTextureOffset.x, tracks[1].material.mainTextureOffset.x);

        drive.throttleInput = 1;
        EngineLoop.Frames(50);
        Vector2 start = offsets();
        // Driving forward scrolls both tracks the same negative amount.
        Assert.True(start.x < 0 && start.x == start.y);

        // a left turn scrolls like a right turn, mirrored; reverse runs backwards (issue 9, slip 11)
        drive.steerInput = -1;
        EngineLoop.Frames(10);
        Vector2 turn = offsets() - start;
        Assert.True(turn.y < turn.x && turn.x < 0);
        Assert.Equal(tank.GetComponent<TrackMovement>().CompensationSpeed * turn.y, turn.x, 4);

        drive.steerInput = 0;
        // 100 frames of reverse first make the speed negative; then both offsets must rise over 10
        // frames.
        drive.throttleInput = -1;
        EngineLoop.Frames(100);
        Assert.True(drive.speed < 0);
        start = offsets();
        EngineLoop.Frames(10);
        Vector2 reverse = offsets() - start;
        Assert.True(reverse.x > 0 && reverse.y > 0);
    }

    [Fact]
    public void CameraFxPulsesTheViewOnABoostAndShakesOnGunfire()
    {
        Boot();
        GameObject go = PlayerWorld.Prefab("Camera");
        CameraFx fx = go.AddComponent<CameraFx>();
        fx.BoostCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0));
        go.SetActive(true);
        // The test adds no Camera, so CameraFx must have one on the object by the time it wakes;
        // the frame below wakes it.
        Camera camera = go.GetComponent<Camera>();
        EngineLoop.Frame();

        // The field of view rises towards FovMax along BoostCurve within 15 frames, then falls
        // back to FovMin by 40 frames later.
        EventManager.DoBoost(5);
        EngineLoop.Frames(15);
        Assert.InRange(camera.fieldOfView, fx.FovMax - 5, fx.FovMax);
        EngineLoop.Frames(40);
        Assert.Equal(fx.FovMin, camera.fieldOfView);

        EventManager.GunsFired(1);
        EngineLoop.Frames(5);
        Assert.NotEqual(Vector3.zero, go.transform.localPosition);
        // A gunfire shake moves the camera off its origin; 30 frames later it must be back at zero
        // local position.
        EventManager.FootHitTheFloor();
        EngineLoop.Frames(30);
        Assert.Equal(Vector3.zero, go.transform.localPosition);
    }

    [Fact]
    public void TheShopCameraFramesTheShownShipAndOrbitsItOnADrag()
    {
        Boot();
        PlayerShipData data = ShopScene.ShipData();
        // An offset of 8 and a lift of 2 put the camera at (0, 2, −8) once it has eased in over
        // DurationOffset.
        data.ShopCameraSettings = new CameraSetting { Offset = 8, DurationOffset = 0.5f, PositionOffset = Vector3.up * 2 };
        WelbeVel.Garage.GarageMenu garage = ShopScene.Garage(data, false);
        ShopCamera shop = new GameObject("ShopCamera").AddComponent<ShopCamera>();
        shop.Target = garage.gameObject;
        GameObject panel = PlayerWorld.Prefab("CameraTouchPanel");
        CameraTouchPanel touch = panel.AddComponent<CameraTouchPanel>();
        touch.ShopCamera = shop;
        // A low drag lets the 100-pixel flick orbit more than 30 degrees while the camera stays 8
        // units from the lifted target point.
        touch.drag = 5;
        panel.SetActive(true);
        garage.ShopCamera = shop;
        garage.gameObject.SetActive(true);

        EngineLoop.Frames(30);
        Assert.Equal(8f, shop.currentOffset, 3);
        Assert.Equal(new Vector3(0, 2, -8), shop.transform.position);

        touch.OnDrag(new PointerEventData(null) { delta = new Vector2(100, 0) });
        EngineLoop.Frames(30);
        Assert.True(Mathf.Abs(Mathf.DeltaAngle(0, shop.transform.eulerAngles.y)) > 30f);
        Assert.Equal(8f, Vector3.Distance(Vector3.up * 2, shop.transform.position), 3);

        // at the default drag a slow frame (a 0.06 s step) still lets the flick die down
        touch.drag = 50;
        // A time scale of 3 stretches each step; at drag 50 the spin must still have stopped
        // within 30 frames.
        Time.timeScale = 3;
        touch.OnDrag(new PointerEventData(null) { delta = new Vector2(100, 0) });
        EngineLoop.Frames(30);
        float settled = shop.transform.eulerAngles.y;
        EngineLoop.Frames(10);
        Assert.Equal(settled, shop.transform.eulerAngles.y, 1);
    }

    /// <summary>
    /// Builds an enemy, wakes it for a frame, then deals far more damage than it has so that it
    /// dies and may drop a pickup at its position.
    /// </summary>
    static void EnemyDies(Vector3 at)
    {
        GameObject enemy = PlayerWorld.Prefab("Enemy");
        enemy.transform.position = at;
        enemy.AddComponent<CharacterShip>();
        enemy.AddComponent<EnemyHealth>().ExplosionParticlePrefab = PlayerWorld.Asset(PlayerWorld.Prefab("Blast"));
        enemy.SetActive(true);
        EngineLoop.Frame();
        enemy.GetComponent<Health>().Damage(1000);
    }

    [Fact]
    public void AnEnemyDeathCanDropAPickupThatPaysOnlyItsFirstTouch()
    {
        Boot();
        PlayerWorld.Catalogue();
        MechPlayer player = PlayerWorld.Spawn(Vector3.zero);
        PlayerWorld.Pickups();
        // The player's CharacterController is passed as the collider entering each pickup's
        // trigger.
        Collider body = player.GetComponent<CharacterController>();
        int soft = Account.Instance.SoftCurrency;

        Random.InitState(0); // rolls 72 of 0..99: no drop
        EnemyDies(new Vector3(5, 0, 20));
        Assert.Empty(Object.FindObjectsOfType<Pickup>());

        Random.InitState(14); // rolls 4 (a drop) and 22 of 1..23 (cash)
        EnemyDies(new Vector3(5, 0, 20));
        // The drop appears where the enemy died and has no parent.
        Pickup cash = Assert.Single(Object.FindObjectsOfType<Pickup>());
        Assert.Equal(PickupType.Cash, cash.Type);
        Assert.Equal(new Vector3(5, 0, 20), cash.transform.position);
        Assert.Null(cash.transform.parent);
        // A second touch on the same pickup must pay nothing more, and the pickup is gone within
        // 20 frames.
        cash.SendMessage("OnTriggerEnter", body);
        cash.SendMessage("OnTriggerEnter", body);
        Assert.Equal(soft + 200, Account.Instance.SoftCurrency);
        Assert.Equal(200f, GameStats.Instance.TotalPickedUpCash);
        EngineLoop.Frames(20);
        Assert.True(cash == null);

        Random.InitState(18); // rolls 12 (a drop) and 3 (repair)
        EnemyDies(new Vector3(5, 0, 20));
        Pickup repair = Assert.Single(Object.FindObjectsOfType<Pickup>());
        Assert.Equal(PickupType.Repair, repair.Type);
        int repairs = Account.Instance.SpecialPowerAmounts[SpecialType.Repair];
        repair.SendMessage("OnTriggerEnter", body);
        Assert.Equal(repairs + 1, Account.Instance.SpecialPowerAmounts[SpecialType.Repair]);
        // The repair pickup adds one repair and leaves the cash from before unchanged.
        Assert.Equal(soft + 200, Account.Instance.SoftCurrency);
    }

    [Fact]
    public void DropsComeAboutOnceInFourAndGoldStopsAtTheLevelCap()
    {
        Boot();
        PlayerWorld.Catalogue();
        PlayerWorld.Pickups();
        // A fixed seed makes the 1000 drop rolls repeatable, so exact counts can be checked.
        Random.InitState(1);
        for (int i = 0; i < 1000; i++)
        {
            EventManager.DropPickup(Vector3.zero);
        }
        Pickup[] drops = Object.FindObjectsOfType<Pickup>();
        System.Func<PickupType, int> count = type => System.Array.FindAll(drops, x => x.Type == type).Length;

        Assert.InRange(drops.Length, 200, 280);
        // Exactly 5 gold drops even over 1000 rolls, the cap this test names.
        Assert.Equal(5, count(PickupType.Gold));
        foreach (PickupType special in new[] { PickupType.Repair, PickupType.Airstrike, PickupType.Flamethrower })
        {
            Assert.InRange(count(special), 15, 50);
        }
        // Apart from the gold, every drop is cash, repair, airstrike or flamethrower.
        Assert.Equal(drops.Length - 5, count(PickupType.Cash) + count(PickupType.Repair) + count(PickupType.Airstrike) + count(PickupType.Flamethrower));
    }

    [Fact]
    public void ADamageBoostPickupRaisesTheMainGunsHitForTenSeconds()
    {
        Boot();
        PlayerWorld.Catalogue();
        MechPlayer player = PlayerWorld.Spawn(Vector3.zero);
        PlayerWorld.Pickups();
        GameObject target = new GameObject("Target");
        target.transform.position = new Vector3(0, 0, 50);
        // A target with 1000 health, made the current target, takes each shot of the main gun.
        Health health = target.AddComponent<Health>();
        health.StartHealth = 1000;
        EngineLoop.Frame();
        EventManager.TargetChanged(target.transform);

        // primary damage 35 at upgrade level 0, split over the gun's one barrel
        PlayerWorld.Controls.PressFire();
        Assert.Equal(965f, health.CurrentHealth, 3);

        // The boost is a plain copy of the catalogue prefab, touched directly and woken by one
        // frame.
        GameObject boost = Object.Instantiate(Database.Instance.GetPickup(PickupType.DamageIncrease).Prefab);
        boost.SendMessage("OnTriggerEnter", player.GetComponent<CharacterController>());
        EngineLoop.Frame();
        PlayerWorld.Controls.PressFire();
        // With the boost, one shot takes 35 × 1.5 = 52.5.
        Assert.Equal(965f - 35f * 1.5f, health.CurrentHealth, 3);

        // 500 frames outlast the boost, so the next shot is back to 35, and the total loss is 35 ×
        // 2.5 = 87.5.
        EngineLoop.Frames(500);
        PlayerWorld.Controls.PressFire();
        Assert.Equal(965f - 35f * 2.5f, health.CurrentHealth, 3);
    }
}
