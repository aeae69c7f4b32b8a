/*
 * Checks the account's currencies, control settings and purchases by driving the game through the
 * GameTest helpers and then restarting it. Each test calls Boot and acts through EventManager,
 * Account.Instance or menus built with ShopScene. Several tests then call Application.Quit,
 * EngineLoop.Reset and Boot again, and pass only if the values come back on the next start.
 * OnChanged handlers count how many change events an action raises. PlayerPrefs and
 * SecurePlayerPrefs are read directly to check what was stored.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using WelbeVel.UI;
using Xunit;

public class AccountTests : GameTest
{
    // J4
    [Fact]
    public void PickupsCreditGoldAndCashWrittenAtOnceWithOnChanged()
    {
        Boot();
        int changed = 0;
        Account.Instance.OnChanged += () => changed++;

        // Cash of 250.7 must land as 250, so the fraction is dropped rather than rounded. The
        // Repair pickup touches neither currency, which is why three pickups are expected to raise
        // OnChanged only twice.
        EventManager.Pickup(PickupType.Cash, 250.7f);
        EventManager.Pickup(PickupType.Gold, 3f);
        EventManager.Pickup(PickupType.Repair, 1f);
        Assert.Equal(250, Account.Instance.SoftCurrency);
        Assert.Equal(3, Account.Instance.HardCurrency);
        Assert.Equal(2, changed);

        // No Save is called before the restart, so the asserts after it pass only if pickups are
        // stored as soon as they are credited.
        Application.Quit();
        EngineLoop.Reset();
        Boot();
        Assert.Equal(250, Account.Instance.SoftCurrency);
        Assert.Equal(3, Account.Instance.HardCurrency);
    }

    [Fact]
    public void SaveKeepsShipCommandersAndSpecialsForTheNextStartUnlessIgnored()
    {
        Boot();
        Account account = Account.Instance;
        account.CurrentShipIndex = 2;
        account.UnlockCommandor(3);
        account.SpecialPowerAmounts[SpecialType.Repair] = 4;
        account.Save();
        // The first Save stores ship 2. With IgnoreSave set, the second Save must leave that
        // alone, so ship 5 is lost at the restart.
        account.IgnoreSave = true;
        account.CurrentShipIndex = 5;
        account.Save();

        EngineLoop.Reset();
        Boot();
        account = Account.Instance;
        Assert.Equal(2, account.CurrentShipIndex);
        Assert.True(account.ContainsCommandor(3));
        Assert.Equal(4, account.SpecialPowerAmounts[SpecialType.Repair]);
    }

    [Fact]
    public void ControlsMenuSetsMovementRotationAndSensitivityKeptForTheNextStart()
    {
        Boot();
        // The menu is built inactive and its buttons and slider are wired before activation, so
        // its enable logic already sees them.
        ControlsUI ui = ShopScene.Inactive<ControlsUI>("Controls");
        ui.PaddelsButton = ShopScene.Add<UIButton>("Paddels", ui);
        ui.JoystickButton = ShopScene.Add<UIButton>("Joystick", ui);
        ui.TiltButton = ShopScene.Add<UIButton>("Tilt", ui);
        ui.TouchButton = ShopScene.Add<UIButton>("Touch", ui);
        ui.SensitivitySlider = ShopScene.Add<CameraSensitivity>("Sensitivity", ui);
        ui.gameObject.SetActive(true);
        // Before any choice, the defaults are Joystick for movement, Touch for rotation and a
        // sensitivity of 0.5.
        Assert.True(ui.JoystickButton.Selected);
        Assert.True(ui.TouchButton.Selected);
        Assert.Equal(0.5f, ui.SensitivitySlider.value);

        ui.gameObject.SetActive(false);
        ui.gameObject.SetActive(true);
        int changed = 0;
        // The counter is attached only after the second enable, so it counts just the two clicks
        // that follow.
        Account.Instance.OnChanged += () => changed++;
        ShopScene.Click(ui.PaddelsButton);
        ShopScene.Click(ui.TiltButton);
        // Two control clicks are required to raise OnChanged once in total, not once per click.
        Assert.Equal(1, changed);
        ui.SensitivitySlider.value = 0.8f;
        // After the value is set, the slider gets the pointer-up that a release would send, and
        // the restart then shows 0.8 was kept.
        ui.SensitivitySlider.OnPointerUp(new PointerEventData(null));
        Assert.True(ui.PaddelsButton.Selected);
        Assert.False(ui.JoystickButton.Selected);
        Assert.True(ui.TiltButton.Selected);
        Assert.False(ui.TouchButton.Selected);

        Application.Quit();
        EngineLoop.Reset();
        Boot();
        Assert.Equal(ThrottleType.Paddels, Account.Instance.MovementControls);
        Assert.Equal(ControlType.Tilt, Account.Instance.RotateControls);
        Assert.Equal(0.8f, Account.Instance.RotateSensitivity);
    }

    [Fact]
    public void ControlSettingReadBeforeTheAccountWakesLoadsItOnceWithTheDefaultSensitivity()
    {
        GameObject go = new GameObject("Account");
        // The object is inactive, so Account's Awake has not run yet when RotateControls is read;
        // the read must still give Touch.
        go.SetActive(false);
        Account account = go.AddComponent<Account>();
        Assert.Equal(ControlType.Touch, account.RotateControls);

        // Console output is captured during activation and the original writer restored before
        // asserting, so an exception logged while the account wakes fails the test instead of
        // passing unseen.
        System.IO.TextWriter console = System.Console.Out;
        System.IO.StringWriter log = new System.IO.StringWriter();
        System.Console.SetOut(log);
        go.SetActive(true);
        System.Console.SetOut(console);
        Assert.DoesNotContain("Exception", log.ToString());
        Assert.Same(account, Account.Instance);
        // After both the early read and the wake, the account must show one consistent load: no
        // Repair specials, and 0.5 sensitivity both in memory and in PlayerPrefs.
        Assert.Equal(0, account.SpecialPowerAmounts[SpecialType.Repair]);
        Assert.Equal(0.5f, account.RotateSensitivity);
        Assert.Equal(0.5f, PlayerPrefs.GetFloat("RotateSensitivity"));
    }

    [Fact]
    public void ControlPickerShowsTheRotateControlAndCyclesThroughThem()
    {
        Boot();
        ControlPicker picker = ShopScene.Inactive<ControlPicker>("Picker");
        picker.buttonText = ShopScene.Add<UnityEngine.UI.Text>("Label", picker);
        picker.gameObject.SetActive(true);
        // A frame runs before the label is checked, so the test does not require the text to be
        // set on enable itself.
        EngineLoop.Frame();
        Assert.Equal("Touch", picker.buttonText.text);

        // Two switches go Touch, Tilt, Touch, so the picker wraps back to the first rotate
        // control.
        picker.SwitchControls();
        Assert.Equal("Tilt", picker.buttonText.text);
        Assert.Equal(ControlType.Tilt, Account.Instance.RotateControls);
        picker.SwitchControls();
        Assert.Equal(ControlType.Touch, Account.Instance.RotateControls);
    }

    // J5
    [Fact]
    public void PurchaseDeductsThePriceFromTheCurrencyItIsPricedIn()
    {
        Boot();
        Account.Instance.SoftCurrency = 100;
        Account.Instance.HardCurrency = 10;

        // 100 − 30 leaves 70 cash, and spending exactly the 10 gold held must succeed and leave 0.
        // The stored values are read with −1 as the default, so a missing key cannot pass as a
        // written 0.
        Assert.True(Account.Instance.PurchaseItem(30, CurrencyType.SoftCurrency));
        Assert.True(Account.Instance.PurchaseItem(10, CurrencyType.HardCurrency));
        Assert.Equal(70, Account.Instance.SoftCurrency);
        Assert.Equal(0, Account.Instance.HardCurrency);
        Assert.Equal(70, SecurePlayerPrefs.GetInt("SoftCurrency", -1));
        Assert.Equal(0, SecurePlayerPrefs.GetInt("HardCurrency", -1));
    }

    [Fact]
    public void ShortOfGoldOpensTheShopOnItsFirstTabAndShortOfCashSaysInsufficientFunds()
    {
        Boot();
        UISwitchMenu shop = ShopScene.ShopMenu();
        RectTransform box = ShopScene.MessageBox();
        Account.Instance.SoftCurrency = 20;
        Account.Instance.HardCurrency = 4;

        // Trying to spend 5 gold with only 4 must fail, switch MenuManager to the Shop menu on tab
        // 0, and leave the gold untouched.
        Assert.False(Account.Instance.PurchaseItem(5, CurrencyType.HardCurrency));
        Assert.Equal("Shop", MenuManager.Instance.CurrentMenu.Id);
        Assert.Equal(0, shop.SelectedIndex);
        Assert.True(shop.Menus[0].gameObject.activeSelf);
        Assert.False(shop.Menus[1].gameObject.activeSelf);
        Assert.Equal(4, Account.Instance.HardCurrency);

        // Being 1 cash short fails in a different way: the message box is shown instead of the
        // shop, and the box's Okay button hides it again.
        Assert.False(Account.Instance.PurchaseItem(21, CurrencyType.SoftCurrency));
        Assert.True(box.gameObject.activeSelf);
        Assert.Equal("Insufficient Funds", ShopScene.Label(box, "Title").text);
        Assert.Equal("You don't have enough Cash for this purchase.", ShopScene.Label(box, "Message").text);
        Assert.Equal(20, Account.Instance.SoftCurrency);
        ShopScene.Click(box.Find("Okay").GetComponent<UIButton>());
        Assert.False(box.gameObject.activeSelf);
    }
}
