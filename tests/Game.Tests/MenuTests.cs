/*
 * Exercises the menu stack and the reusable UI widgets. Covered are menu history, deferred opening
 * across a scene load, message boxes, menu effects, tabs, button states, tutorials, info overlays,
 * drag and drop, sliders, row and scroll lists, and the rate prompt. Ui is the shared builder: it
 * makes RectTransform objects, optionally parented and inactive, adds components, registers menus
 * with MenuManager and simulates clicks. Tests assign a component's fields while its root is
 * inactive and then activate it, so the component's Awake and OnEnable see those fields. Tests
 * that use MenuManager, events or saved values call Boot first; the pure widget tests do not.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using WelbeVel.InfoScreens.Impl;
using WelbeVel.UI;
using Xunit;

/// <summary>
/// Builds UI objects as a scene would hold them (shared by the menu and HUD tests).
/// </summary>
static class Ui
{
    /// <summary>
    /// The object's active state is set before any component is added, so with active false nothing
    /// added later wakes until the caller activates it. SetParent with false keeps the local
    /// position, rotation and scale rather than the world ones.
    /// </summary>
    public static RectTransform Rect(string name, Transform parent = null, bool active = true)
    {
        GameObject go = new GameObject(name);
        go.SetActive(active);
        RectTransform rect = go.AddComponent<RectTransform>();
        if (parent != null)
            rect.SetParent(parent, false);
        return rect;
    }

    public static T Add<T>(string name, Transform parent = null, bool active = true) where T : Component
    {
        // The RectTransform exists before the requested component is added, so UI components that
        // need one find it.
        return Rect(name, parent, active).gameObject.AddComponent<T>();
    }

    /// <summary>A menu of the scene: an inactive rect registered under its id.</summary>
    public static RectTransform Menu(string id)
    {
        // Menus start inactive, so opening one through MenuManager is what shows it.
        RectTransform rect = Rect(id, null, false);
        MenuManager.Instance.RegisterMenu(id, rect);
        return rect;
    }

    public static void Click(UIButton button)
    {
        // The click goes straight to the button's handler with no event system, bypassing
        // raycasts.
        button.OnPointerClick(new PointerEventData(null));
    }

    public static bool Shown(Component c)
    {
        // This reads activeSelf, not activeInHierarchy, so a child counts as shown while its
        // parent is hidden.
        return c.gameObject.activeSelf;
    }
}

public class MenuTests : GameTest
{
    [Fact]
    public void MenusOpenOverEachOtherAndCloseBackThroughTheHistory()
    {
        Boot();
        MenuManager menus = MenuManager.Instance;
        RectTransform garage = Ui.Menu("Garage"), shop = Ui.Menu("Shop"), popup = Ui.Menu("Popup");
        MenuInfo changed = null;
        menus.OnMenuChanged += m => changed = m;

        // Opening with history hides the previous menu and marks it Disabled; OnMenuChanged
        // reports the new current menu.
        menus.OpenMenu("Garage", true, true);
        menus.OpenMenu("Shop", true, true);
        Assert.False(Ui.Shown(garage));
        Assert.Equal(MenuState.Disabled, menus.GetMenuInfo("Garage").State);
        Assert.True(Ui.Shown(shop));
        Assert.Same(menus.GetMenuInfo("Shop"), changed);

        // Without history the menu shows over the current one, which stays current.
        menus.OpenMenu("Popup", false, false);
        Assert.True(Ui.Shown(popup) && Ui.Shown(shop));
        Assert.Equal("Shop", menus.CurrentMenu.Id);
        menus.CloseMenu("Popup");
        Assert.False(Ui.Shown(popup));
        Assert.Equal("Shop", menus.CurrentMenu.Id);

        // Closing with history hides Shop, shows Garage again and reports Garage as current.
        menus.CloseCurrentMenu(true);
        Assert.False(Ui.Shown(shop));
        Assert.True(Ui.Shown(garage));
        Assert.Same(menus.GetMenuInfo("Garage"), changed);

        // Closing the last menu leaves no current menu, and an id never registered opens nothing
        // and returns null.
        menus.CloseCurrentMenu(true);
        Assert.False(Ui.Shown(garage));
        Assert.Null(menus.CurrentMenu);
        Assert.Null(menus.OpenMenu("Nowhere", true, true));
    }

    [Fact]
    public void MenuAskedForInASceneOpensOnceTheSceneHasLoadedAndRegisteredIt()
    {
        Boot();
        MenuManager menus = MenuManager.Instance;
        RectTransform garage = Ui.Menu("Garage"), old = Ui.Menu("Upgrades");
        menus.OpenMenu("Garage", true, true);
        // The request names another scene, so one frame later the already registered Upgrades menu
        // is still hidden.
        MenuManager.OpenMenuInScene("Upgrades", "GUI");
        EngineLoop.Frame();
        Assert.False(Ui.Shown(old));

        SceneManager.LoadScene("GUI");
        EngineLoop.Frames(3);
        // Loading the scene destroys the objects of the old one; Unity's overloaded == makes the
        // destroyed rects compare equal to null.
        Assert.True(old == null && garage == null);
        // Registering the menu in the new scene is what opens it, because it was asked for
        // earlier.
        RectTransform upgrades = Ui.Menu("Upgrades");
        Assert.True(Ui.Shown(upgrades));
        Assert.Equal("Upgrades", menus.CurrentMenu.Id);

        // The menu before it went with the old scene, so closing goes back to none.
        menus.CloseCurrentMenu(true);
        Assert.Null(menus.CurrentMenu);
    }

    [Fact]
    public void MessageBoxShowsItsTextsAndItsButtonsCloseItAndAnswer()
    {
        Boot();
        MenuManager menus = MenuManager.Instance;
        // The message box is a registered menu like any other, found by the manager's own id for
        // it.
        RectTransform box = Ui.Menu(MenuManager.MessageBoxMenu);
        Text title = Ui.Add<Text>("Title", box), message = Ui.Add<Text>("Message", box);
        UIButton okay = Ui.Add<UIButton>("Okay", box), cancel = Ui.Add<UIButton>("Cancel", box);
        RectTransform garage = Ui.Menu("Garage");
        menus.OpenMenu("Garage", true, true);
        string answers = "";

        // The arguments run message, then title, then type, then the Okay and Cancel answers. The
        // box opens over Garage, which stays shown.
        menus.MessageBox("Not enough cash", "Funds", MessageType.OkayCancel, () => answers += "okay ", () => answers += "cancel ");
        Assert.Equal("Funds", title.text);
        Assert.Equal("Not enough cash", message.text);
        Assert.True(Ui.Shown(box) && Ui.Shown(cancel) && Ui.Shown(garage));
        Assert.Equal(MenuManager.MessageBoxMenu, menus.CurrentMenu.Id);

        // Cancel runs only its own answer, closes the box and makes Garage current again.
        Ui.Click(cancel);
        Assert.Equal("cancel ", answers);
        Assert.False(Ui.Shown(box));
        Assert.Equal("Garage", menus.CurrentMenu.Id);

        // An Okay box hides Cancel; the buttons answer once for each box.
        menus.MessageBox("Saved", "Done", MessageType.Okay, () => answers += "okay ");
        Assert.False(Ui.Shown(cancel));
        Ui.Click(okay);
        // The first box's answers do not run again: only the new Okay answer is added.
        Assert.Equal("cancel okay ", answers);
        Assert.False(Ui.Shown(box));
    }

    [Fact]
    public void MenuEffectsPlayWithTheMenuAndItHidesOnceTheCloseEffectEnds()
    {
        Boot();
        MenuManager menus = MenuManager.Instance;
        RectTransform shop = Ui.Menu("Shop");
        MenuEffectLocation slide = Ui.Add<MenuEffectLocation>("Panel", shop);
        slide.MenuId = "Shop";
        // The open effect has no coordinate set, so the panel ends at the zero position.
        slide.OpenEffect.Duration = 0.5f;
        slide.CloseEffect.Coordinate = new Vector3(0, -500, 0);
        slide.CloseEffect.Duration = 0.5f;
        slide.CloseEffect.WaitToFinish = true;

        // The panel wakes with the menu, starts at the close position and slides in.
        menus.OpenMenu("Shop", true, true);
        Assert.Equal(-500f, slide.transform.localPosition.y);
        // Thirty frames, 0.6 s at the 0.02 s each frame takes in these tests, outlast the 0.5 s
        // slide.
        EngineLoop.Frames(30);
        Assert.Equal(Vector3.zero, slide.transform.localPosition);

        menus.CloseCurrentMenu(true);
        EngineLoop.Frames(10);
        // With WaitToFinish, the menu stays shown while the panel is still between its two
        // positions.
        Assert.True(Ui.Shown(shop));
        Assert.InRange(slide.transform.localPosition.y, -499f, -1f);
        EngineLoop.Frames(20);
        Assert.False(Ui.Shown(shop));
        // After the close effect the panel object itself is also deactivated, so it must be woken
        // again on the next open.
        Assert.False(Ui.Shown(slide));

        // Opened again while closing, the menu stays shown.
        menus.OpenMenu("Shop", true, true);
        EngineLoop.Frames(30);
        menus.CloseCurrentMenu(true);
        EngineLoop.Frames(5);
        // Reopened five frames into the close, the menu must end shown with the panel back at
        // zero.
        menus.OpenMenu("Shop", true, true);
        EngineLoop.Frames(40);
        Assert.True(Ui.Shown(shop) && Ui.Shown(slide));
        Assert.Equal(Vector3.zero, slide.transform.localPosition);
    }

    [Fact]
    public void MenuBackgroundEffectsSetTheirShaderFromIntensityAndColour()
    {
        // No Boot is needed here: the effects set their material as their properties change.
        MenuEffectVignetting vignette = Ui.Add<MenuEffectVignetting>("Vignette");
        vignette.Intensity = 0.5f;
        // The shader value is expected as 7 for an intensity of 0.5.
        Assert.Equal(7f, vignette.material.GetFloat("_Intensity"), 3);

        MenuEffectBlur blur = Ui.Add<MenuEffectBlur>("Blur");
        blur.color = new Color(1, 0, 0, 0.5f);
        blur.Intensity = 2;
        Assert.Equal(1f, blur.material.GetFloat("_Intensity"));
        // The expected colour lies halfway between white and the set colour, component by
        // component.
        Assert.Equal(new Color(1, 0.5f, 0.5f, 0.75f), blur.material.GetColor("_Color"));
    }

    [Fact]
    public void SwitchMenuShowsTheTabOfTheClickedButtonAndPagesWithinItsEnds()
    {
        RectTransform root = Ui.Rect("Shop", null, false);
        UISwitchMenu tabs = root.gameObject.AddComponent<UISwitchMenu>();
        // Button i selects tab i; the arrays must be the same length.
        tabs.UIButtons = new UIButton[3];
        tabs.Menus = new RectTransform[3];
        for (int i = 0; i < 3; i++)
        {
            tabs.UIButtons[i] = Ui.Add<UIButton>("Button" + i, root);
            tabs.Menus[i] = Ui.Rect("Tab" + i, root);
        }
        tabs.NextButton = Ui.Add<UIButton>("Next", root);
        tabs.PreviousButton = Ui.Add<UIButton>("Previous", root);
        tabs.CanLoop = false;
        Text page = Ui.Add<Text>("Page", root);
        tabs.PageExpressions = new[] { new PageExpressionInfo { PageText = page, PageExpression = "{Current}/{Total} {CurrentName}" } };
        // The sentinel -2 differs from every index and from -1, which switch-off reports.
        int changed = -2;
        tabs.OnIndexChanged.AddListener(i => changed = i);
        root.gameObject.SetActive(true);

        Assert.True(Ui.Shown(tabs.Menus[0]) && !Ui.Shown(tabs.Menus[1]));
        Assert.True(tabs.UIButtons[0].Selected);
        // Activation selects the first tab, and without looping Previous cannot go past it.
        Assert.False(tabs.PreviousButton.Interactable);

        Ui.Click(tabs.UIButtons[2]);
        Assert.True(Ui.Shown(tabs.Menus[2]) && !Ui.Shown(tabs.Menus[0]));
        Assert.True(tabs.UIButtons[2].Selected && !tabs.UIButtons[0].Selected);
        // Current is one-based and CurrentName is the tab object's name, so the third tab reads
        // "3/3 Tab2".
        Assert.Equal("3/3 Tab2", page.text);
        Assert.Equal(2, changed);
        Assert.False(tabs.NextButton.Interactable);
        Ui.Click(tabs.NextButton);
        // Without looping, Next at the last tab leaves the index unchanged.
        Assert.Equal(2, tabs.SelectedIndex);

        Ui.Click(tabs.PreviousButton);
        Assert.Equal(1, tabs.SelectedIndex);
        Assert.True(tabs.NextButton.Interactable && tabs.PreviousButton.Interactable);

        // Looping wraps past the last tab; switching off closes every tab.
        tabs.CanLoop = true;
        tabs.Next();
        tabs.Next();
        // Looping from index 1, two steps go to 2 and then wrap to 0.
        Assert.Equal(0, tabs.SelectedIndex);
        tabs.AllowSwitchOff = true;
        Ui.Click(tabs.UIButtons[0]);
        Assert.Equal(-1, tabs.SelectedIndex);
        Assert.DoesNotContain(tabs.Menus, Ui.Shown);
        // Switching off closes every tab but keeps the last tab as CurrentMenu.
        Assert.Same(tabs.Menus[0], tabs.CurrentMenu);
    }

    [Fact]
    public void UIButtonPassesEventsToItsBehavioursAndRaisesItsOwnOnlyWhileInteractable()
    {
        RectTransform rect = Ui.Rect("Play", null, false);
        Image image = rect.gameObject.AddComponent<Image>();
        YoyoScale pulse = rect.gameObject.AddComponent<YoyoScale>();
        UIButton button = rect.gameObject.AddComponent<UIButton>();
        // The behaviour is registered before activation, and activation gives it the button,
        // graphic and transform.
        button.buttonBehaviours.Add(pulse);
        button.Toggle = true;
        int clicks = 0;
        button.onClick.AddListener(() => clicks++);
        rect.gameObject.SetActive(true);

        Assert.Same(button, pulse.UIButton);
        Assert.Same(image, pulse.Graphic);
        Assert.Same(rect, pulse.Target);
        EngineLoop.Frames(5);
        // Five frames of the yoyo already move the scale away from one.
        Assert.NotEqual(Vector3.one, rect.localScale);

        // Pointer over the button pauses its pulse.
        button.OnPointerEnter(new PointerEventData(null));
        Vector3 held = rect.localScale;
        EngineLoop.Frames(5);
        Assert.Equal(held, rect.localScale);

        Ui.Click(button);
        Assert.Equal(1, clicks);
        // A toggle button flips Selected on click as well as raising onClick.
        Assert.True(button.Selected);

        // A disabled toggle still flips, but raises no click.
        button.SetButtonState(ButtonState.DisableButton, false);
        Ui.Click(button);
        Assert.Equal(1, clicks);
        // Disabled, the toggle still flips back to unselected, but onClick is not raised.
        Assert.False(button.Selected);

        button.SetButtonState(ButtonState.SelectButton, true);
        Assert.True(button.Selected);
        button.SetButtonState(ButtonState.HideButton, false);
        // HideButton hides the button's own object.
        Assert.False(Ui.Shown(button));
    }

    [Fact]
    public void ButtonStateGroupShowsTheButtonOfItsStateAndOnlyActiveOrSelectedClick()
    {
        RectTransform root = Ui.Rect("Buy", null, false);
        ButtonStateGroup group = root.gameObject.AddComponent<ButtonStateGroup>();
        group.ActiveButton = Ui.Add<UIButton>("Active", root);
        group.InActiveButton = Ui.Add<UIButton>("InActive", root);
        group.SelectedButton = Ui.Add<UIButton>("Selected", root);
        int clicks = 0;
        group.OnClick.AddListener(() => clicks++);
        root.gameObject.SetActive(true);

        group.ButtonState = State.InActive;
        // Each state shows only the button for it.
        Assert.True(Ui.Shown(group.InActiveButton) && !Ui.Shown(group.ActiveButton) && !Ui.Shown(group.SelectedButton));
        Ui.Click(group.InActiveButton);
        // A tap on the inactive button raises no group click.
        Assert.Equal(0, clicks);

        // Set twice, the state still raises one click per tap.
        group.ButtonState = State.Active;
        group.ButtonState = State.Active;
        Assert.True(Ui.Shown(group.ActiveButton) && !Ui.Shown(group.InActiveButton));
        Ui.Click(group.ActiveButton);
        Assert.Equal(1, clicks);

        group.ButtonState = State.Selected;
        Ui.Click(group.ActiveButton);
        Ui.Click(group.SelectedButton);
        // Of the two taps in the Selected state, only one raises a group click.
        Assert.Equal(2, clicks);

        group.ButtonState = State.NA;
        // NA leaves the Selected button shown.
        Assert.True(Ui.Shown(group.SelectedButton));
    }

    [Fact]
    public void TutorialShowsOnceByItselfAndTheHelpButtonShowsAndPagesIt()
    {
        Boot();
        MenuManager menus = MenuManager.Instance;
        RectTransform garage = Ui.Menu("Garage");
        TutorialUI tutorial = garage.gameObject.AddComponent<TutorialUI>();
        // The tutorial pages are children of the Garage menu, so they show and hide with it.
        tutorial.Menus = new[] { Ui.Rect("Page0", garage), Ui.Rect("Page1", garage) };
        tutorial.CancelButtons = new[] { Ui.Add<UIButton>("Close", garage) };
        Ui.Menu("Shop");
        RectTransform help = Ui.Rect("Help", null, false);
        UIButton helpButton = help.gameObject.AddComponent<UIButton>();
        help.gameObject.AddComponent<ShowTutorialButton>();
        help.gameObject.SetActive(true);

        menus.OpenMenu("Garage", true, true);
        // The first time Garage opens, the tutorial shows by itself on its first page, and the
        // help button is usable.
        Assert.True(tutorial.Active);
        Assert.True(Ui.Shown(tutorial.Menus[0]));
        Assert.True(helpButton.Interactable);
        Ui.Click(tutorial.CancelButtons[0]);
        Assert.False(tutorial.Active || Ui.Shown(tutorial.Menus[0]));

        // Seen once, it stays away when the menu is shown again.
        menus.OpenMenu("Shop", true, true);
        // Shop has no tutorial, so the help button is not usable while it is open.
        Assert.False(helpButton.Interactable);
        menus.CloseCurrentMenu(true);
        Assert.True(helpButton.Interactable);
        Assert.False(tutorial.Active);
        Assert.False(Ui.Shown(tutorial.Menus[0]));

        // Each help click moves one page: the first shows page 0, the next shows page 1, and a
        // click past the last page closes the tutorial.
        Ui.Click(helpButton);
        Assert.True(tutorial.Active && Ui.Shown(tutorial.Menus[0]));
        Ui.Click(helpButton);
        Assert.True(Ui.Shown(tutorial.Menus[1]) && !Ui.Shown(tutorial.Menus[0]));
        Ui.Click(helpButton);
        Assert.False(tutorial.Active || Ui.Shown(tutorial.Menus[1]));
        // Being seen is stored as 1 under the menu id plus "_TutorialUI", which keeps the tutorial
        // from showing by itself again.
        Assert.Equal(1, SecurePlayerPrefs.GetInt("Garage_TutorialUI", 0));
    }

    [Fact]
    public void InfoScreenManagerShowsAndHidesTheOverlayRegisteredLastAndPagesStayInBounds()
    {
        InfoScreenManager manager = new GameObject("Info").AddComponent<InfoScreenManager>();
        InfoScreen help = Ui.Add<InfoScreen>("HelpScreen", null, false);
        GameObject single = new GameObject("HelpOverlay");
        // The overlay is inactive while its screen is set and is then activated, so it registers
        // with the screen already assigned; two frames let that happen.
        single.SetActive(false);
        single.AddComponent<InfoOverlay>().Screen = help;
        single.SetActive(true);
        EngineLoop.Frames(2);

        // Toggle shows the registered screen and a second Toggle hides it.
        manager.Toggle();
        Assert.True(Ui.Shown(help));
        manager.Toggle();
        Assert.False(Ui.Shown(help));

        InfoScreen overlay = Ui.Add<InfoScreen>("Overlay", null, false);
        InfoScreen[] pages = { Ui.Add<InfoScreen>("P0", null, false), Ui.Add<InfoScreen>("P1", null, false), Ui.Add<InfoScreen>("P2", null, false) };
        GameObject multi = new GameObject("Pages");
        multi.SetActive(false);
        InfoOverlayMultipleScreens paged = multi.AddComponent<InfoOverlayMultipleScreens>();
        paged.OverlayScreen = overlay;
        paged.Screens = pages;
        multi.SetActive(true);
        // This overlay registers last, so it becomes the one the manager shows.
        EngineLoop.Frames(30);

        manager.Show();
        Assert.True(Ui.Shown(overlay) && Ui.Shown(pages[0]) && !Ui.Shown(help));
        paged.Next();
        paged.Next();
        paged.Next();
        // Three Next calls from page 0 stop at the last page, 2, rather than wrapping.
        Assert.True(Ui.Shown(pages[2]) && !Ui.Shown(pages[0]) && !Ui.Shown(pages[1]));
        paged.Prev();
        Assert.True(Ui.Shown(pages[1]) && !Ui.Shown(pages[2]));
        manager.Hide();
        Assert.False(Ui.Shown(overlay) || Ui.Shown(pages[1]));

        // Shown again, it starts from the first page.
        manager.Toggle();
        // Shown again, the overlay resets to the first page.
        Assert.True(Ui.Shown(pages[0]) && !Ui.Shown(pages[1]));
    }

    [Fact]
    public void DraggedItemFollowsThePointerUntilReleasedAndTheDropAreaTakesIt()
    {
        UIDraggable drag = Ui.Add<UIDraggable>("Key", null, false);
        drag.transform.position = new Vector3(100, 50, 0);
        drag.gameObject.SetActive(true);
        // The grab point is the pointer's offset from the item: (120, 80) - (100, 50) = (20, 30).
        PointerEventData pointer = new PointerEventData(null) { position = new Vector2(120, 80) };

        drag.OnPointerDown(pointer);
        pointer.position = new Vector2(220, 180);
        EngineLoop.Frame();
        // The item keeps the grab offset: pointer (220, 180) - (20, 30) = (200, 150).
        Assert.Equal(new Vector3(200, 150, 0), drag.transform.position);
        drag.OnPointerUp(pointer);
        EngineLoop.Frame();
        pointer.position = new Vector2(0, 0);
        EngineLoop.Frame();
        // After release, pointer movement no longer moves the item.
        Assert.Equal(new Vector3(200, 150, 0), drag.transform.position);

        // Released after it was disabled mid-drag, it stays where it was let go.
        drag.OnPointerDown(pointer);
        drag.Interactable = false;
        drag.OnPointerUp(pointer);
        EngineLoop.Frame();
        pointer.position = new Vector2(50, 50);
        EngineLoop.Frame();
        Assert.Equal(new Vector3(200, 150, 0), drag.transform.position);

        // A disabled item is not picked up.
        drag.OnPointerDown(pointer);
        EngineLoop.Frame();
        Assert.Equal(new Vector3(200, 150, 0), drag.transform.position);

        // Snapping puts the item's centre under the pointer, not its grab point.
        drag.Interactable = true;
        drag.SnapToCursor = true;
        drag.OnPointerDown(pointer);
        pointer.position = new Vector2(120, 90);
        EngineLoop.Frame();
        // Snapping drops the grab offset, so the item sits exactly at the pointer position (120,
        // 90).
        Assert.Equal(new Vector3(120, 90, 0), drag.transform.position);
        drag.OnPointerUp(pointer);
        EngineLoop.Frame();
        // The item is put back at (200, 150) for the drop area check below.
        drag.transform.position = new Vector3(200, 150, 0);

        // Snapped in world space, an item keeps its depth in front of the camera.
        UIDraggable marker = Ui.Add<UIDraggable>("Marker", null, false);
        marker.UICamera = new GameObject("Camera").AddComponent<Camera>();
        marker.ScreenType = ScreenType.WorldToScreen;
        marker.SnapToCursor = true;
        marker.transform.position = new Vector3(0, 0, 10);
        marker.gameObject.SetActive(true);
        // A new camera sits at the origin looking along +z, so the marker at depth 10 moves to the
        // world point (1, 2, 10) under the pointer.
        marker.OnPointerDown(new PointerEventData(null) { position = marker.UICamera.WorldToScreenPoint(new Vector3(1, 2, 10)) });
        Assert.InRange((marker.transform.position - new Vector3(1, 2, 10)).magnitude, 0f, 0.001f);

        UIDroppable slot = Ui.Add<UIDroppable>("Slot");
        slot.transform.position = new Vector3(201, 150, 0);
        // The drop area sets up a trigger collider and a kinematic body on itself.
        Assert.True(slot.GetComponent<BoxCollider2D>().isTrigger);
        Assert.True(slot.GetComponent<Rigidbody2D>().isKinematic);
        // The item's own BoxCollider2D is what the drop area sees entering.
        slot.OnTriggerEnter2D(drag.GetComponent<BoxCollider2D>());
        Assert.Same(drag, slot.curDragable);

        slot.StartCoroutine(slot.MoveToPosition(drag.transform));
        EngineLoop.Frames(25);
        // Twenty-five frames in, the item is partway from x 200 to the slot's 201 and not yet
        // parented.
        Assert.InRange(drag.transform.position.x, 200.3f, 200.7f);
        Assert.Null(drag.transform.parent);
        EngineLoop.Frames(30);
        Assert.Equal(slot.transform.position, drag.transform.position);
        // Once the move ends, the item sits at the slot position and is parented to the slot.
        Assert.Same(slot.transform, drag.transform.parent);
        slot.OnTriggerExit2D(drag.GetComponent<BoxCollider2D>());
        // Leaving the trigger clears the slot's item.
        Assert.Null(slot.curDragable);
    }

    [Fact]
    public void SliderReportsOnlyTheWholeValueItIsReleasedAt()
    {
        UISlider slider = Ui.Add<UISlider>("Sensitivity");
        slider.maxValue = 10;
        int calls = 0;
        float reported = -1;
        slider.onValueChanged.AddListener(v => { calls++; reported = v; });

        slider.value = 3.6f;
        // Setting the value in code raises no event.
        Assert.Equal(0, calls);
        slider.OnEndDrag(new PointerEventData(null));
        Assert.Equal(1, calls);
        // Releasing the drag rounds 3.6 to 4, sets the value to it and reports it once.
        Assert.Equal(4f, reported);
        Assert.Equal(4f, slider.value);
    }

    [Fact]
    public void RowsStackDownTheScrollContentInAlternatingColoursAndAreReused()
    {
        ScrollRect scroll = Ui.Add<ScrollRect>("Scores");
        scroll.content = Ui.Rect("Content", scroll.transform);
        RowItem row = Ui.Add<RowItem>("Row");
        row.GetComponent<RectTransform>().sizeDelta = new Vector2(300, 40);
        row.BackGround = row.gameObject.AddComponent<Image>();
        Resources.Register("UI/Row", row.gameObject);
        Color[] colours = { Color.white, Color.red };

        var rows = RowHelper.CreateRows(row, 3, scroll, colours);
        // Three rows of 40 make content 3 × 40 = 120 high.
        Assert.Equal(120f, scroll.content.sizeDelta.y);
        // Each row is placed at the centre of its slot: -(40 × i + 20) gives -20, -60 and -100.
        Assert.Equal(new[] { -20f, -60f, -100f }, rows.ConvertAll(r => r.GetComponent<RectTransform>().anchoredPosition.y));
        Assert.Equal(new[] { Color.white, Color.red, Color.white }, rows.ConvertAll(r => r.BackGround.color));

        RowHelper.SetRowsActive(rows, false);
        // An existing row at the index is reactivated and returned, not recreated, and the other
        // rows stay hidden.
        Assert.Same(rows[1], RowHelper.CreateRowsIfNotExist(row, ref rows, 1, scroll));
        Assert.True(Ui.Shown(rows[1]) && !Ui.Shown(rows[0]));
        RowItem fifth = RowHelper.CreateRowsIfNotExist(row, ref rows, 4, scroll);
        Assert.Equal(5, rows.Count);
        // Index 4 adds rows up to five; the fifth is at -(40 × 4 + 20) = -180, and the content
        // grows to 5 × 40 = 200.
        Assert.Equal(-180f, fifth.GetComponent<RectTransform>().anchoredPosition.y);
        Assert.Equal(200f, scroll.content.sizeDelta.y);
    }

    [Fact]
    public void ListScrollSlidesToTheTopOnceAndRecyclesItsSlotsAsItScrolls()
    {
        RectTransform list = Ui.Rect("List", null, false);
        ScrollRect scroll = list.gameObject.AddComponent<ScrollRect>();
        scroll.content = Ui.Rect("Content", list);
        GameObject slot = new GameObject("Slot");
        Resources.Register("UI/Slot", slot);
        UIScroll ui = list.gameObject.AddComponent<UIScroll>();
        // Unity's default 100 by 100 rect makes the view 100 high, so 100 / 25 = 4 slots fit.
        ui.ScrollSlotSize = 25;
        ui.ElementPrefab = slot;
        for (int i = 0; i < 20; i++)
            ui.scrollItemList.Add(new GameObject("Item" + i));
        list.gameObject.SetActive(true);

        // Four slots fit the 100-high view, and one more comes into view while scrolling.
        Assert.Equal(5, ui.ActiveElements.Count);
        // Twenty items at 25 each make content 500 high.
        Assert.Equal(500f, scroll.content.sizeDelta.y);
        EngineLoop.Frames(60);
        // The initial slide is done within 60 frames and leaves the list at its top, which is 1.
        Assert.False(ui.InitialSlide);
        Assert.Equal(1f, scroll.verticalNormalizedPosition);
        Assert.Equal(0f, scroll.content.GetComponentInChildren<LayoutElement>().minHeight);

        GameObject first = ui.ActiveElements[0];
        scroll.verticalNormalizedPosition = 0.5f;
        // Scrolling halfway recycles the first slot to the end of the active list and to the last
        // sibling position.
        Assert.Same(first, ui.ActiveElements[4]);
        Assert.Equal(scroll.content.childCount - 1, first.transform.GetSiblingIndex());

        // The position is kept while the list is hidden.
        list.gameObject.SetActive(false);
        scroll.verticalNormalizedPosition = 0;
        list.gameObject.SetActive(true);
        // The position set while the list was hidden is dropped, and the earlier one is restored
        // on showing.
        Assert.Equal(0.5f, scroll.verticalNormalizedPosition);
    }

    [Fact]
    public void ListScrollOfFewItemsUsesASlotEachAndTakesANewListAlsoWhileScrolledDown()
    {
        RectTransform list = Ui.Rect("List", null, false);
        ScrollRect scroll = list.gameObject.AddComponent<ScrollRect>();
        scroll.content = Ui.Rect("Content", list);
        UIScroll ui = list.gameObject.AddComponent<UIScroll>();
        ui.ScrollSlotSize = 25;
        ui.ElementPrefab = new GameObject("Slot");
        ui.InitialSlide = false;
        ui.scrollItemList.Add(new GameObject("Item"));
        list.gameObject.SetActive(true);

        // One item padded to the minimum of three, fewer than the five slots of a full view.
        Assert.Equal(3, ui.ActiveElements.Count);
        // Three slots of 25 make content 75 high.
        Assert.Equal(75f, scroll.content.sizeDelta.y);

        System.Collections.Generic.List<GameObject> items = new System.Collections.Generic.List<GameObject>();
        for (int i = 0; i < 20; i++)
            items.Add(new GameObject("Item" + i));
        ui.UpdateElements(items);
        Assert.Equal(5, ui.ActiveElements.Count);
        Assert.Equal(500f, scroll.content.sizeDelta.y);

        for (int i = 0; i < 3; i++)
            scroll.verticalNormalizedPosition = 0.5f - i * 0.01f;
        ui.UpdateElements(new System.Collections.Generic.List<GameObject> { new GameObject("Item") });
        Assert.Equal(3, ui.ActiveElements.Count);
        // A one-item list returns to three slots and 75 high even while scrolled down.
        Assert.Equal(75f, scroll.content.sizeDelta.y);
    }

    [Fact]
    public void ScrollRectsGoToTheirEndsAndSlideOnFromWhereTheyAre()
    {
        ScrollRect list = Ui.Add<ScrollRect>("List");
        list.ScrollToMax();
        Assert.Equal(1f, list.verticalNormalizedPosition);
        list.ScrollToMin();
        Assert.Equal(0f, list.verticalNormalizedPosition);

        ScrollRect row = Ui.Add<ScrollRect>("Row");
        // The vertical flag is cleared through its private field, which makes the ScrollRect
        // horizontal-only.
        typeof(ScrollRect).GetField("m_Vertical", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(row, false);
        row.ScrollToMax();
        Assert.Equal(1f, row.horizontalNormalizedPosition);

        // A horizontal slide is written mirrored, so 1 is the left end; it starts where the row is.
        row.horizontalNormalizedPosition = 0.2f;
        // Target 1 is written mirrored as 0, so from 0.2 the first frame moves toward 0.
        row.StartCoroutine(row.ScrollTo(1, 0.5f));
        EngineLoop.Frame();
        Assert.InRange(row.horizontalNormalizedPosition, 0.15f, 0.2f);
        EngineLoop.Frames(30);
        // Thirty frames outlast the 0.5 s slide, leaving the row at 0.
        Assert.Equal(0f, row.horizontalNormalizedPosition);
    }

    [Fact]
    public void RateScreenAsksAfterThreeWinsUntilRatedAndNotNowLeavesItsButton()
    {
        Boot();
        for (int i = 0; i < 3; i++)
            EventManager.MissionComplete();

        // After three wins, a fresh rate screen shows the prompt and hides the rate button.
        RateScreen first = Rate(out GameObject screen, out GameObject button);
        Assert.True(screen.activeSelf);
        Assert.False(button.activeSelf);
        // NotNow hides the prompt and leaves the rate button.
        first.NotNow();
        Assert.False(screen.activeSelf);
        Assert.True(button.activeSelf);

        // A new screen built later no longer shows the prompt but keeps the button.
        Rate(out screen, out button);
        Assert.False(screen.activeSelf);
        Assert.True(button.activeSelf);

        for (int i = 0; i < 3; i++)
            EventManager.MissionComplete();
        // Three more wins bring the prompt back; rating then hides it.
        Rate(out screen, out button).Rate();
        Assert.False(screen.activeSelf);
        Rate(out screen, out button);
        // Once rated, neither the prompt nor the button shows again.
        Assert.False(screen.activeSelf || button.activeSelf);
    }

    static RateScreen Rate(out GameObject screen, out GameObject button)
    {
        // Each call builds a new inactive root and activates it only after the fields are set, so
        // the screen decides what to show on activation, starting with the prompt hidden and the
        // button shown.
        RectTransform root = Ui.Rect("Rate", null, false);
        RateScreen rate = root.gameObject.AddComponent<RateScreen>();
        rate.Screen = screen = Ui.Rect("Screen", root, false).gameObject;
        rate.RateButton = button = Ui.Rect("RateButton", root).gameObject;
        root.gameObject.SetActive(true);
        return rate;
    }
}
