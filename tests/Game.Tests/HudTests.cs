/*
 * Drives the battle HUD through game events and engine frames, then reads back what it displays.
 * Hud assembles an inactive canvas and assigns each component's references to child objects before
 * activating it, so every component starts with its fields already set. Each test calls Boot,
 * builds only the UI it needs, and acts through EventManager calls, damage or unit registration.
 * It then advances EngineLoop frames for per-frame updates and checks fill amounts, texts, colours
 * and positions. Blips turns the radar map's visible images into rounded positions, so radar
 * placement compares exactly.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.UI;
using Xunit;

/// <summary>
/// The battle HUD as the GUI scene holds it.
/// </summary>
class Hud
{
    public Status Status;
    public GameRadar Radar;
    public BossSliderUI Boss;
    public ConvoyUI Convoy;
    public CurrencyUI Cash;
    public PickupMessage Pickup;

    public Hud()
    {
        // The canvas stays inactive until the constructor's last step, so no HUD component's Awake
        // or OnEnable runs before its references below are assigned.
        RectTransform canvas = Ui.Rect("HUD", null, false);
        Status = Ui.Add<Status>("Status", canvas);
        Status.HealthBar = Ui.Add<Image>("HealthBar", Status.transform);

        Radar = Ui.Add<GameRadar>("Radar", canvas);
        Radar.thisRadar = (RectTransform)Radar.transform;
        // The 150 width sets the radar radius: width / 1.5 gives 100, and the radar test's ring
        // distance of 67 comes from that.
        Radar.thisRadar.sizeDelta = new Vector2(150, 150);
        Radar.Map = Ui.Rect("Map", Radar.transform);
        // The blip templates are created inactive, so Blips never counts them:
        // GetComponentsInChildren skips inactive children by default.
        Radar.EnemyPrefab = Ui.Add<Image>("EnemyBlip", Radar.Map, false);
        Radar.AllyPrefab = Ui.Add<Image>("AllyBlip", Radar.Map, false);
        Radar.DestinationPrefab = Ui.Add<Image>("DestinationBlip", Radar.Map, false);
        Radar.TargetSprite = Ui.Add<Image>("TargetBlip", Radar.Map, false);
        // A blip restyled as a mission target is expected to take this 30 by 30 size.
        Radar.TargetSprite.rectTransform.sizeDelta = new Vector2(30, 30);

        Boss = Ui.Add<BossSliderUI>("Boss", canvas);
        Boss.BossName = Ui.Add<Text>("Name", Boss.transform);
        Boss.BossSlider = Ui.Add<Image>("Slider", Boss.transform);
        Boss.HideObject = Ui.Rect("Defeated", Boss.transform).gameObject;

        Convoy = Ui.Add<ConvoyUI>("Convoy", canvas);
        Convoy.ConvoySliderObj = Ui.Rect("Bar", Convoy.transform).gameObject;
        // The fill image sits on the bar object itself, so the bar's activeSelf is the convoy
        // bar's visibility.
        Convoy.ConvoySlider = Convoy.ConvoySliderObj.AddComponent<Image>();

        Cash = Ui.Add<CurrencyUI>("Cash", canvas);
        // Soft currency is the type a Cash pickup adds to, so the counter below is expected to
        // show the 1500 from the first test.
        Cash.Currency = CurrencyType.SoftCurrency;
        Cash.CurrencyText = Ui.Add<Text>("Amount", Cash.transform);

        Pickup = Ui.Add<PickupMessage>("Pickup", canvas);
        Pickup.Message = Ui.Add<Text>("Message", Pickup.transform);
        canvas.gameObject.SetActive(true);
    }

    /// <summary>Radar blips shown, by their position on the map (rounded).</summary>
    public Vector2[] Blips()
    {
        // Visible blips are listed in hierarchy order, which follows registration order. Both
        // coordinates are rounded so float positions compare exactly; for example, 66.67 becomes
        // 67.
        return Radar.Map.GetComponentsInChildren<Image>().Select(i => new Vector2(Mathf.Round(i.transform.localPosition.x), Mathf.Round(i.transform.localPosition.y))).ToArray();
    }
}

public class HudTests : GameTest
{
    [Fact]
    public void HudFollowsThePlayerTheUnitsAndThePickupsOfTheBattle()
    {
        Boot();
        // The HUD is built right after Boot, before the arena or any unit exists.
        Hud hud = new Hud();
        Arena.Build();
        Player player = Arena.Player();
        // Registered as the mission's PlayerSpawner registers the player it places.
        EventManager.RegisterPlayer(player.transform);
        // The player stands at the origin, so the boss and ally positions come back as the blips
        // (30, 40) and (0, -20).
        Enemy boss = Arena.Enemy<Enemy>(new Vector3(30, 0, 40));
        boss.IsBoss = true;
        AllyShip ally = Arena.Enemy<AllyShip>(new Vector3(0, 0, -20), TankType.Tank1);
        // The boss's display name is set after these frames and checked only after a later one, so
        // the boss bar shows the name current at that frame.
        EngineLoop.Frames(2);
        boss.Data.UIFriendlyName = "Goliath";

        PlayerHealth health = player.GetComponent<PlayerHealth>();
        // The fill is checked without a frame, so the status bar is expected to follow the damage
        // immediately.
        health.TakeDamage(health.StartHealth / 2);
        Assert.Equal(0.5f, hud.Status.HealthBar.fillAmount);

        // A 25-point hit leaving a 0.75 fill fits a boss bar of 1 - 25/100; the later 75 points
        // use up the rest.
        boss.GetComponent<Health>().TakeDamage(25);
        // The ally's 50-point hit drives the convoy bar, which must be shown and half full.
        ally.GetComponent<Health>().TakeDamage(50);
        EngineLoop.Frame();
        Assert.Equal(0.75f, hud.Boss.BossSlider.fillAmount);
        Assert.Equal("Enemy Boss: Goliath", hud.Boss.BossName.text);
        Assert.True(hud.Convoy.ConvoySliderObj.activeSelf);
        Assert.Equal(0.5f, hud.Convoy.ConvoySlider.fillAmount);
        Assert.Equal(new[] { new Vector2(30, 40), new Vector2(0, -20) }, hud.Blips());

        // The boss bar's cover shows once the boss is down.
        boss.GetComponent<Health>().TakeDamage(75);
        EngineLoop.Frame();
        Assert.True(hud.Boss.HideObject.activeSelf);

        // One Cash pickup updates the message and the counter with no frame in between; the
        // counter groups thousands.
        EventManager.Pickup(PickupType.Cash, 1500);
        Assert.Equal("+1500 Cash", hud.Pickup.Message.text);
        Assert.Equal("1,500", hud.Cash.CurrencyText.text);
    }

    [Fact]
    public void HealthBarPulsesRedAtAQuarterOrLessUntilThePlayerIsRepaired()
    {
        Boot();
        Hud hud = new Hud();
        // Only a PlayerHealth is needed, because the status bar reacts to its damage events.
        PlayerHealth player = new GameObject("Player").AddComponent<PlayerHealth>();
        EngineLoop.Frame();

        // These 80 points bring health into the band of a quarter or less. After ten frames the
        // pulse has pulled green and blue away from white.
        player.TakeDamage(80);
        EngineLoop.Frames(10);
        Color pulse = hud.Status.HealthBar.color;
        Assert.True(pulse.g < 0.9f && pulse.b < 0.9f);
        // Five more points and fifteen frames must lower green below the first sample, so the red
        // deepens as the pulse goes on.
        player.TakeDamage(5);
        EngineLoop.Frames(15);
        Assert.True(hud.Status.HealthBar.color.g < pulse.g);

        // A Repair special refills the bar at once; ten frames later the pulse has ended and the
        // colour is plain white.
        EventManager.SpecialUsed(SpecialType.Repair, 1);
        Assert.Equal(1f, hud.Status.HealthBar.fillAmount);
        EngineLoop.Frames(10);
        Assert.Equal(Color.white, hud.Status.HealthBar.color);
    }

    [Fact]
    public void RadarKeepsFarUnitsOnItsRingTurnsWithTheCameraAndDropsLostUnits()
    {
        Boot();
        Hud hud = new Hud();
        Transform player = new GameObject("Player").transform;
        player.position = new Vector3(10, 0, 10);
        EventManager.RegisterPlayer(player);
        Transform far = new GameObject("Far").transform, near = new GameObject("Near").transform, goal = new GameObject("Goal").transform;
        // Far is 300 ahead of the player, beyond the ring, so it is drawn on the ring at 100 × 2/3
        // = 66.67, rounded to 67. Near and goal keep their raw offsets from the player: (3, 4) and
        // (0, -10).
        far.position = new Vector3(10, 0, 310);
        near.position = new Vector3(13, 0, 14);
        goal.position = new Vector3(10, 0, 0);
        EventManager.RegisterEnemy(far);
        EventManager.RegisterEnemy(near);
        EventManager.RegisterDestination(goal);
        // The camera yaw turns the whole radar, not the blips, so their local positions below are
        // unaffected and the radar's z angle reads 90.
        EventManager.CameraYawChanged(90);
        EngineLoop.Frame();

        // The ring is two thirds of the radius, which is the radar's width / 1.5.
        Assert.Equal(new[] { new Vector2(0, 67), new Vector2(3, 4), new Vector2(0, -10) }, hud.Blips());
        Assert.Equal(90f, hud.Radar.transform.localEulerAngles.z, 3);

        // A mission target keeps its blip, restyled as a target.
        hud.Radar.TargetSprite.sprite = new Sprite();
        EventManager.RegisterTargetEnemy(near);
        // Index 1 is near's blip, because blips follow registration order: far, near, goal.
        Image marked = hud.Radar.Map.GetComponentsInChildren<Image>()[1];
        Assert.Same(hud.Radar.TargetSprite.sprite, marked.sprite);
        Assert.Equal(new Vector2(30, 30), marked.rectTransform.sizeDelta);

        // Units leave by three routes: killed, unregistered, and destroyed. Destroy takes effect
        // at the end of the frame, hence two frames before the map must be empty.
        EventManager.EnemyKilled(near);
        EventManager.UnregisterDestination(goal);
        Object.Destroy(far.gameObject);
        EngineLoop.Frames(2);
        Assert.Empty(hud.Blips());
    }

    [Fact]
    public void PickupMessageRisesForThreeSecondsAndANewPickupStartsItAgain()
    {
        Boot();
        Text message = new Hud().Pickup.Message;
        float start = message.transform.localPosition.y;

        // The message text is set at once; after 75 frames, half of the 150 that end it below, it
        // has risen between 20 and 100 units.
        EventManager.Pickup(PickupType.Gold, 2);
        Assert.Equal("+2 Gold", message.text);
        EngineLoop.Frames(75);
        Assert.InRange(message.transform.localPosition.y, start + 20, start + 100);

        // A new pickup replaces the text and puts the message back at its start height at once,
        // restarting its timer.
        EventManager.Pickup(PickupType.Speed, 1);
        Assert.Equal("+1 Speed", message.text);
        Assert.Equal(start, message.transform.localPosition.y);
        Assert.True(Ui.Shown(message));
        // 151 frames, just past three seconds at 0.02 s a frame, hide the message and leave it at
        // its start height for the next one.
        EngineLoop.Frames(151);
        Assert.False(Ui.Shown(message));
        Assert.Equal(start, message.transform.localPosition.y);
    }

    [Fact]
    public void ObjectiveHudShowsTheTimeLeftUntilItRunsOutAndTheEndlessWave()
    {
        Boot();
        RectTransform bar = Ui.Rect("TimeLimit", null, false);
        Image back = bar.gameObject.AddComponent<Image>();
        MissionTimeSliderUI time = bar.gameObject.AddComponent<MissionTimeSliderUI>();
        time.TimeSlider = Ui.Add<Image>("Fill", bar);
        time.ObjectiveDescriptionText = Ui.Add<Text>("Text", bar);
        bar.gameObject.SetActive(true);
        // Before any time limit is set, both the fill and its background are hidden.
        Assert.False(time.TimeSlider.enabled || back.enabled);

        EventManager.SetObjectiveTimeLimit(60, 20, "Hold");
        EngineLoop.Frame();
        Assert.True(time.TimeSlider.enabled && back.enabled && time.ObjectiveDescriptionText.enabled);
        // The expected 19.98 of 60 shows one frame using 0.02 of the 20 seconds left; the text
        // drops the fraction and shows 19s.
        Assert.Equal(19.98f / 60, time.TimeSlider.fillAmount, 3);
        Assert.Equal("Hold - 19s", time.ObjectiveDescriptionText.text);
        // 1000 frames are 20 seconds, enough to run the limit out, which hides the bar again.
        EngineLoop.Frames(1000);
        Assert.False(time.TimeSlider.enabled || back.enabled);

        EventManager.SetObjectiveTimeLimit(30, 30, "Hold");
        EngineLoop.Frame();
        Assert.True(back.enabled);
        EventManager.HideObjectiveTimeLimit();
        // Hiding the time limit takes effect without a frame.
        Assert.False(back.enabled);

        GameObject line = new GameObject("ObjectiveLine");
        line.AddComponent<Text>();
        // The objective line template is registered under the resource path the objective list
        // loads.
        Resources.Register("UI/ObjectiveLine", line);
        MissionObjectiveUI objectives = Ui.Add<MissionObjectiveUI>("Objectives");
        objectives.ObjectiveTextPrefab = line;
        EventManager.WaveStart(3);
        EventManager.WaveStart(4);
        // A new wave replaces the previous wave's line rather than adding one.
        Assert.Equal(new[] { "Wave 4" }, objectives.GetComponentsInChildren<Text>().Select(t => t.text));
    }

    [Fact]
    public void TurretButtonShowsOnceATurretIsReadyFiresItAndShowsItsDurationAndCooldown()
    {
        Boot();
        SpecialGun gun = ScriptableObject.CreateInstance<SpecialGun>();
        gun.TurretType = TurretType.GrenadeLauncher_1;
        gun.Sprite.Path = "UI/Grenade";
        Sprite icon = new Sprite();
        // The icon is registered at the gun's sprite path, so the button can load it when this
        // turret becomes available.
        Resources.Register("UI/Grenade", icon);
        Database.Instance.SpecialGuns.Add(gun);
        RectTransform root = Ui.Rect("TurretFire", null, false);
        SpecialTurretFireButton button = root.gameObject.AddComponent<SpecialTurretFireButton>();
        button.FireButtonImage = root.gameObject.AddComponent<Image>();
        button.ButtonTimerImage = Ui.Add<Image>("Timer", root);
        button.ButtonIconImage = Ui.Add<Image>("Icon", root);
        button.TurretReadyColor = Color.green;
        button.TurretOutOfRangeColor = Color.red;
        button.TurretUsedColor = Color.black;
        root.gameObject.SetActive(true);
        int fired = 0;
        EventManager.Event fire = () => fired++;
        EventManager.OnSpecialTurretFire += fire;

        // Until a turret is available, the button and its icon stay hidden.
        Assert.False(button.FireButtonImage.enabled || button.ButtonIconImage.enabled);
        EventManager.SpecialTurretAvailable(TurretType.GrenadeLauncher_1);
        Assert.True(button.FireButtonImage.enabled && button.FireButtonImage.raycastTarget);
        Assert.Same(icon, button.ButtonIconImage.sprite);

        // Out of range, the ready button fades to the out-of-range colour.
        EventManager.SpecialTurretInRange(false);
        EngineLoop.Frames(60);
        // Sixty frames out of range fade the ready colour fully to the red out-of-range colour.
        Assert.True(button.FireButtonImage.color.r > 0.95f && button.FireButtonImage.color.g < 0.05f);

        button.FireButtonClicked();
        Assert.Equal(1, fired);
        // Once fired, the button stops taking raycasts and turns the used colour, so it cannot
        // fire twice.
        Assert.False(button.FireButtonImage.raycastTarget);
        Assert.Equal(Color.black, button.FireButtonImage.color);
        EventManager.UpdateSpecialTurretDuration(0.6f);
        Assert.Equal(0.6f, button.ButtonTimerImage.fillAmount);
        Assert.False(button.ButtonTimerImage.fillClockwise);
        EventManager.UpdateSpecialTurretCooldown(0.25f);
        // A cooldown fraction of 0.25 shows as 1 - 0.25 = 0.75, filled clockwise; the duration is
        // shown as given and filled the other way.
        Assert.Equal(0.75f, button.ButtonTimerImage.fillAmount);
        Assert.True(button.ButtonTimerImage.fillClockwise);

        EventManager.SpecialTurretAvailable(TurretType.GrenadeLauncher_1);
        Assert.True(button.FireButtonImage.raycastTarget);
        // Becoming available again clears the timer fill and makes the button clickable.
        Assert.Equal(0f, button.ButtonTimerImage.fillAmount);
        // The handler is removed from the static event so the counter does not outlive this test.
        EventManager.OnSpecialTurretFire -= fire;
    }

    [Fact]
    public void TargettingLocksOntoAnEnemyUnderTheCrosshairWithinRangeAndNotThroughABlockingLayer()
    {
        Boot();
        Arena.Build();
        RectTransform hud = Ui.Rect("Targetting", null, false);
        Targetting targetting = hud.gameObject.AddComponent<Targetting>();
        // Bit 0 is Unity's Default layer, so the wall can be hit by the target ray and, as the
        // blocking layer, stops it.
        targetting.TargetLayer = (1 << LayerMask.NameToLayer("Enemy")) | 1;
        targetting.BlockingLayer = 1;
        targetting.Center = Ui.Rect("Center", hud);
        targetting.Center.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        Image crosshair = Ui.Add<Image>("Crosshair", hud);
        targetting.AimCrosshair = crosshair.rectTransform;
        targetting.AimCrosshair.position = targetting.Center.position;
        targetting.TargetHealth = Ui.Rect("Tracker", hud);
        targetting.HealthBar = Ui.Add<Image>("Bar", targetting.TargetHealth);
        targetting.Name = Ui.Add<Text>("Name", targetting.TargetHealth);
        hud.gameObject.SetActive(true);
        BoxCollider wall = Arena.Scene<BoxCollider>("Wall", new Vector3(0, 0, 30));
        wall.size = new Vector3(10, 10, 1);
        Enemy enemy = Arena.Enemy<Enemy>(new Vector3(0, 0, 300));
        // The wall is created and then turned off, so the first check sees only the enemy, placed
        // at 300 and out of range.
        wall.gameObject.SetActive(false);
        // The reply is read right after the request, so the callback is expected to run before
        // RequestTarget returns; null means no lock.
        System.Func<Transform> target = () =>
        {
            Transform t = null;
            EventManager.RequestTarget(found => t = found);
            return t;
        };

        // Three frames let the targeting update run before each check.
        EngineLoop.Frames(3);
        Assert.Null(target());
        enemy.transform.position = new Vector3(0, 0, 60);
        wall.gameObject.SetActive(true);
        EngineLoop.Frames(3);
        // At 60 the enemy is in range, but the active wall in front of it blocks the lock and
        // keeps the health tracker hidden.
        Assert.Null(target());
        Assert.False(targetting.TargetHealth.gameObject.activeSelf);

        wall.gameObject.SetActive(false);
        EngineLoop.Frames(3);
        Assert.Same(enemy.transform, target());
        Assert.True(targetting.TargetHealth.gameObject.activeSelf);
        Assert.Equal(Color.red, crosshair.color);

        // a unit whose Health sits on its hull below the root stays locked with its tracker
        enemy.transform.position = new Vector3(0, 0, 300);
        GameObject unit = new GameObject("Unit");
        unit.transform.position = new Vector3(0, 0, 60);
        // Only the hull child has the Enemy layer, collider and Health, yet the lock is expected
        // on the unit's root transform.
        GameObject hull = Arena.Child(unit, "Hull");
        hull.layer = LayerMask.NameToLayer("Enemy");
        hull.AddComponent<BoxCollider>().size = new Vector3(10, 10, 10);
        hull.AddComponent<Health>();
        EngineLoop.Frames(3);
        Assert.Same(unit.transform, target());
        Assert.True(targetting.TargetHealth.gameObject.activeSelf);
    }
}
