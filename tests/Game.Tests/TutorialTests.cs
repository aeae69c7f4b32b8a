/*
 * Tests the tutorial and dialogue flows against a hand-built scene. The helpers build a HUD tree
 * from slash paths, a page-sequence tutorial that starts inactive, and a spawned player with
 * tagged cameras. Each test calls Boot, builds these pieces, then advances frames through
 * EngineLoop and raises input and mission events. It then checks which page is active, which HUD
 * nodes are shown, and the Account's special-power stock. The page and visibility checks read
 * activeSelf only, so each node is judged by its own flag and not by its parents.
 */
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using WelbeVel.UI;
using Xunit;

public class TutorialTests : GameTest
{
    // The battle scene's HUD root that tutorials switch parts of by name.
    static GUIInputController Hud(params string[] parts)
    {
        // The root is named GUI. Each path is walked one segment at a time from the root, so
        // "NewControls/Fire" ends up as Fire under NewControls.
        GUIInputController hud = new GameObject("GUI").AddComponent<GUIInputController>();
        foreach (string path in parts)
        {
            Transform parent = hud.transform;
            foreach (string name in path.Split('/'))
            {
                // An existing child is reused rather than duplicated. Paths that share a prefix,
                // such as "NewControls/Power-Ups/Repair" and "NewControls/Fire", therefore hang
                // under a single NewControls node.
                Transform child = parent.Find(name);
                if (child == null)
                {
                    child = new GameObject(name).transform;
                    // Passing false makes the child take the parent's space without trying to keep
                    // its world position.
                    child.SetParent(parent, false);
                }
                parent = child;
            }
        }
        return hud;
    }

    static bool Shown(GUIInputController hud, string path)
    {
        // Transform.Find returns null for a path Hud never built. In that case this line throws
        // rather than returning false.
        return hud.transform.Find(path).gameObject.activeSelf;
    }

    // The tutorial's canvas: a page sequence built inactive and woken with its pages.
    static T Pages<T>(int count) where T : UIPageSequence
    {
        GameObject go = new GameObject(typeof(T).Name);
        // Deactivating the object before AddComponent holds off Awake and OnEnable. They run only
        // when the test activates the object, after Pages has been assigned.
        go.SetActive(false);
        T tutorial = go.AddComponent<T>();
        // The pages are separate root objects and are not parented to the tutorial.
        tutorial.Pages = Enumerable.Range(0, count).Select(i => new GameObject("Page" + i)).ToArray();
        return tutorial;
    }

    static int Page(UIPageSequence tutorial)
    {
        // Returns the index of the first active page, or -1 when no page is active.
        return System.Array.FindIndex(tutorial.Pages, p => p.activeSelf);
    }

    // The player spawned in the battle scene, with the game camera rig tagged as the game finds it.
    static MechPlayer Player()
    {
        PlayerWorld.Catalogue();
        MechPlayer player = PlayerWorld.Spawn(Vector3.zero);
        // The MainCamera-tagged child gives lookups such as Camera.main a real Camera under the
        // rig.
        PlayerWorld.Camera.tag = "GameCamera";
        GameObject view = new GameObject("Camera");
        view.tag = "MainCamera";
        view.AddComponent<Camera>();
        view.transform.SetParent(PlayerWorld.Camera.transform, false);
        return player;
    }

    // J21: tutorials

    [Fact]
    public void ShootingTutorialWalksFireTargetKillPowerUpAndRepairThenCompletesTheMission()
    {
        Boot();
        MechPlayer player = Player();
        GUIInputController hud = Hud("MissionObjectives", "Status", "NewControls/Power-Ups/Repair", "NewControls/Fire", "NewControls/Pauze", "NewControls/Targetting/MissionTimeBG");
        // Two Flamethrower units are owned outright, so the cleanup step can show that owned stock
        // survives.
        Account.Instance.SpecialPowerAmounts[SpecialType.Flamethrower] = 2;
        MissionTests.Outcome outcome = MissionTests.Listen();
        MissionTests.BuildMission(MissionTests.Data(), null, MissionTests.Objective(MissionTests.Condition(ConditionType.EnableGameObjects)));
        ShootingTutorial tutorial = Pages<ShootingTutorial>(7);
        tutorial.gameObject.SetActive(true);
        // After the opening frames, the camera is turned, the Status and Power-Ups parts are
        // hidden, and one Repair and one Airstrike unit have been lent.
        EngineLoop.Frames(12);
        Assert.Equal(160f, PlayerWorld.Camera.yaw);
        Assert.False(Shown(hud, "Status"));
        Assert.False(Shown(hud, "NewControls/Power-Ups"));
        Assert.Equal(1, Account.Instance.SpecialPowerAmounts[SpecialType.Repair]);
        Assert.Equal(1, Account.Instance.SpecialPowerAmounts[SpecialType.Airstrike]);

        EventManager.FireInput();
        Transform enemy = MissionTests.Targets(1).DestructibleItems[0];
        EventManager.TargetChanged(enemy);
        EngineLoop.Frame();
        // Firing, then targeting, then killing the single enemy moves the sequence on to page 3.
        MissionTests.Kill(enemy);
        Assert.Equal(3, Page(tutorial));
        Assert.True(Shown(hud, "NewControls/Power-Ups"));
        // Repair stays hidden while its Power-Ups parent is shown, because each node's own flag is
        // checked.
        Assert.False(Shown(hud, "NewControls/Power-Ups/Repair"));

        // The power-up buttons spend through the Account; the tutorial puts the lent unit back.
        EventManager.SpecialClicked(SpecialType.Airstrike, 1);
        Assert.Equal(4, Page(tutorial));
        Assert.Equal(1, Account.Instance.SpecialPowerAmounts[SpecialType.Airstrike]);
        PlayerHealth health = player.GetComponent<PlayerHealth>();
        // The last argument is a precision of 3 decimal places, so the player must sit at half of
        // StartHealth.
        Assert.Equal(health.StartHealth * 0.5f, health.CurrentHealth, 3);
        Assert.True(Shown(hud, "NewControls/Power-Ups/Repair"));

        EventManager.SpecialClicked(SpecialType.Repair, 1);
        Assert.Equal(5, Page(tutorial));
        // This is a 205-frame wait after the repair. Only after it does the sequence reach its
        // final page and the mission record one victory.
        EngineLoop.Frames(205);
        Assert.Equal(6, Page(tutorial));
        Assert.Equal(1, outcome.Victories);

        // Leaving puts back the real stock: the lent units go, owned ones stay.
        Object.Destroy(tutorial.gameObject);
        EngineLoop.Frame();
        // Repair drops back to 0 because its only unit was lent. The save flag is also cleared
        // again.
        Assert.Equal(0, Account.Instance.SpecialPowerAmounts[SpecialType.Repair]);
        Assert.Equal(2, Account.Instance.SpecialPowerAmounts[SpecialType.Flamethrower]);
        Assert.False(Account.Instance.IgnoreSave);
    }

    [Fact]
    public void SteeringTutorialAfterADriveTeachesTheCameraThenShowsTheRadarAndTheTarget()
    {
        Boot();
        Player();
        GUIInputController hud = Hud("Radar", "MissionObjectives", "Status", "Targetting", "NewControls/Fire", "NewControls/Power-Ups", "NewControls/Pauze", "NewControls/FireBTN");
        SteeringTutorial tutorial = Pages<SteeringTutorial>(5);
        // Target must be set before activation, because the tutorial hides it as soon as it
        // starts.
        tutorial.Target = new GameObject("Target");
        tutorial.gameObject.SetActive(true);
        EngineLoop.Frame();
        Assert.False(tutorial.Target.activeSelf);
        Assert.False(Shown(hud, "Radar"));

        // Pressing the joystick at (0, 80) is held across the loop below, which drives the car
        // forward.
        PlayerWorld.Joystick.OnPointerDown(new PointerEventData(null) { position = new Vector2(0, 80) });
        // The loop is capped at 1000 frames, so a stuck tutorial fails the test instead of hanging
        // it.
        for (int i = 0; i < 1000 && Page(tutorial) == 0; i++)
        {
            EngineLoop.Frame();
        }
        Assert.True(PlayerWorld.Camera.playerCar.position.z > 30f);
        Assert.Equal(1, Page(tutorial));

        PlayerWorld.Touch.OnDrag(new PointerEventData(null) { delta = new Vector2(20, 50) });
        // 140 frames after the drag are not enough. With 20 more, a total of 160, the sequence
        // passes the camera step and lands on page 3.
        EngineLoop.Frames(140);
        Assert.Equal(1, Page(tutorial));
        EngineLoop.Frames(20);
        // With the default controls the sequence goes from page 1 straight to page 3, skipping
        // page 2.
        Assert.Equal(3, Page(tutorial));
        Assert.True(tutorial.Target.activeSelf);
        Assert.True(Shown(hud, "Radar"));

        // Completing the mission moves the sequence to its last page, index 4.
        MissionEvents.MissionComplete();
        Assert.Equal(4, Page(tutorial));
    }

    [Fact]
    public void SteeringTutorialWithTiltControlsTeachesTheTiltThenStaysOnTheRadarPage()
    {
        Boot();
        Player();
        Hud("Radar");
        EventManager.SetCameraControl((int)ControlType.Tilt);
        SteeringTutorial tutorial = Pages<SteeringTutorial>(5);
        tutorial.Target = new GameObject("Target");
        tutorial.gameObject.SetActive(true);
        PlayerWorld.Joystick.OnPointerDown(new PointerEventData(null) { position = new Vector2(0, 80) });
        for (int i = 0; i < 1000 && Page(tutorial) == 0; i++)
        {
            EngineLoop.Frame();
        }
        // With tilt control selected, the drive leads to page 2 instead of page 1.
        Assert.Equal(2, Page(tutorial));

        Input.SetAcceleration(new Vector3(0.3f, 0.3f, 0));
        EngineLoop.Frames(160);
        Assert.Equal(3, Page(tutorial));
        EngineLoop.Frames(50);
        // No mission-complete event is raised, so 50 further frames leave the sequence on page 3.
        Assert.Equal(3, Page(tutorial));
    }

    // J22: dialogue

    [Fact]
    public void DialoguePausesTheGameTypesEachLineAndClicksAdvanceItToTheEnd()
    {
        Boot();
        // The dialogue's Name field is expected to show this registered character.
        Database.Instance.DialogueCharacters.Add(new Database.DialogueCharacter { Name = "Sergeant" });
        GameObject box = new GameObject("Dialogue");
        // The box stays inactive until its private fields are wired through MissionTests.Set, so
        // the DialogueText starts with every reference present.
        box.SetActive(false);
        DialogueText dialogue = box.AddComponent<DialogueText>();
        GameObject panel = new GameObject("TextboxPanel");
        panel.transform.SetParent(box.transform, false);
        panel.AddComponent<CanvasGroup>();
        DOTweenAnimation fade = panel.AddComponent<DOTweenAnimation>();
        fade.duration = 0.2f;
        fade.endValueFloat = 1;
        // With independent update, the fade keeps running while Time.timeScale is 0 during the
        // dialogue.
        fade.isIndependentUpdate = true;
        MissionTests.Set(dialogue, "Name", Part<Text>(panel, "Name"));
        MissionTests.Set(dialogue, "Text", Part<Text>(panel, "Text"));
        MissionTests.Set(dialogue, "characterImage", Part<Image>(panel, "Portrait"));
        MissionTests.Set(dialogue, "textCompleteIcon", new GameObject("Complete"));
        MissionTests.Set(dialogue, "TextboxPanel", panel);
        MissionTests.Set(dialogue, "fadeTween", fade);
        box.SetActive(true);

        DialogueData data = ScriptableObject.CreateInstance<DialogueData>();
        data.Dialogue = new DialogueData.DialogueSequenceData { Dialogues = new[] { "Go!", "Move out" }.Select(t => new DialogueData.DialogueInfo { Text = t }).ToArray() };
        GameObject go = new GameObject("MissionDialogue");
        // The object is created inactive so that the data and the completion listener are attached
        // before it starts.
        go.SetActive(false);
        DisplayDialogueText display = go.AddComponent<DisplayDialogueText>();
        display.Dialogue = data;
        int completed = 0;
        display.OnDialogueCompleteEvent.AddListener(() => completed++);
        go.SetActive(true);
        EngineLoop.Frames(45);
        // At frame 45 the panel is still hidden; by frame 55 it is shown.
        Assert.False(panel.activeSelf);
        EngineLoop.Frames(10);
        Assert.True(panel.activeSelf);
        // The game is paused while the box is open.
        Assert.Equal(0, Time.timeScale);
        Assert.Equal("Sergeant", panel.transform.Find("Name").GetComponent<Text>().text);

        Text text = panel.transform.Find("Text").GetComponent<Text>();
        EngineLoop.Frames(11);
        // The typed prefix is plain text, and the rest of the line stays inside the color tag
        // until it is typed.
        Assert.Equal("Go<color=#0000>!</color>", text.text);
        EngineLoop.Frame();
        dialogue.OnClick();
        EngineLoop.Frames(2);
        Assert.Equal("M<color=#0000>ove out</color>", text.text);

        // A click while typing finishes the line; the one after closes the box.
        dialogue.OnClick();
        EngineLoop.Frames(2);
        Assert.Equal("Move out<color=#0000></color>", text.text);
        dialogue.OnClick();
        // The closing click does not complete the dialogue at once. The event fires only after the
        // 12-frame close, together with the return to timeScale 1.
        Assert.Equal(0, completed);
        EngineLoop.Frames(12);
        Assert.False(panel.activeSelf);
        Assert.Equal(1, completed);
        Assert.Equal(1, Time.timeScale);

        // A line without text completes at once, and the click after it closes the box.
        dialogue.ShowDialogue(new DialogueSequence { Dialogues = new[] { new Dialogue { Text = "" } } });
        // An empty line shows with no typing, so the next click closes the box.
        EngineLoop.Frames(14);
        dialogue.OnClick();
        EngineLoop.Frames(12);
        Assert.False(panel.activeSelf);
    }

    /// <summary>
    /// Creates a named child of the panel carrying the given component, so the dialogue's fields
    /// can point at it.
    /// </summary>
    static T Part<T>(GameObject parent, string name) where T : Component
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go.AddComponent<T>();
    }
}
