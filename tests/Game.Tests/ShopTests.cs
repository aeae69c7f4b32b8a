/*
 * Builds the menu scene's shop objects in code and uses them to test commander purchases, armor
 * upgrades, ship browsing, the skin, flag and weapon shops, and special powers through clicks and
 * engine frames. The builders cover menus, the message box, commanders, ships with their prefabs,
 * the garage and customization pages. Objects are created inactive, wired, then activated, so
 * their wake-up code sees every field. Commanders, ships, flags and guns are appended to Database
 * lists, and their order there becomes their index. Saved results are read back from
 * SecurePlayerPrefs by key, so keys such as "T1_Stats" and "UnlockedSkins" tie the builders to the
 * assertions.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using WelbeVel.Customization;
using WelbeVel.Garage;
using WelbeVel.Serialize;
using WelbeVel.UI;
using WelbeVel.Utility;
using Xunit;

/// <summary>
/// Builds the menu scene's shop objects as the engine would load them (fields as the scene holds them).
/// </summary>
static class ShopScene
{
    /// <summary>
    /// Clicks by calling OnPointerClick directly with event data that has no event system, so no
    /// raycast or input module is involved.
    /// </summary>
    public static void Click(UIButton button)
    {
        button.OnPointerClick(new PointerEventData(null));
    }

    /// <summary>A UI object under parent (woken with it).</summary>
    public static T Add<T>(string name, Component parent = null) where T : Component
    {
        // The object gets a RectTransform so it takes part in UI layout, and SetParent with false
        // keeps its local values. Under an inactive builder the new component waits to wake until
        // that builder is activated.
        GameObject go = new GameObject(name, typeof(RectTransform));
        if (parent != null)
            go.transform.SetParent(parent.transform, false);
        return go.AddComponent<T>();
    }

    /// <summary>
    /// A button with a child Text named "Text", which the tests read for prices and states such as
    /// "1,000" or "Full".
    /// </summary>
    public static UIButton Button(string name, Component parent = null)
    {
        UIButton button = Add<UIButton>(name, parent);
        button.Text = Add<Text>("Text", button);
        return button;
    }

    /// <summary>
    /// Looks only at direct children by name. Find returns null when none matches, so a missing
    /// child throws here.
    /// </summary>
    public static Text Label(Component root, string name)
    {
        return root.transform.Find(name).GetComponent<Text>();
    }

    /// <summary>An object built inactive becomes a prefab asset, instantiated active.</summary>
    public static T Prefab<T>(T component) where T : Component
    {
        // The registry path is "Prefabs/" plus the object's name, so two prefabs built with the
        // same name would share one path.
        Resources.Register("Prefabs/" + component.name, component.gameObject);
        component.gameObject.SetActive(true);
        return component;
    }

    /// <summary>
    /// The object is deactivated before AddComponent so the component's Awake and OnEnable wait
    /// until the test has set its fields and activates it.
    /// </summary>
    public static T Inactive<T>(string name) where T : Component
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.SetActive(false);
        return go.AddComponent<T>();
    }

    /// <summary>
    /// The rect is registered under id with MenuManager. The failure tests compare
    /// MenuManager.Instance.CurrentMenu.Id with such an id to show that no other menu was opened.
    /// </summary>
    public static RectTransform Menu(string id)
    {
        RectTransform rect = Inactive<RectTransform>(id);
        MenuManager.Instance.RegisterMenu(id, rect);
        return rect;
    }

    /// <summary>The "Shop" menu: tabs on a UISwitchMenu, left on the second tab.</summary>
    public static UISwitchMenu ShopMenu()
    {
        // With "Shop" registered and current, a refused purchase can be checked by asserting that
        // the current menu is still "Shop".
        RectTransform rect = Menu("Shop");
        UISwitchMenu tabs = rect.gameObject.AddComponent<UISwitchMenu>();
        tabs.Menus = new[] { Add<RectTransform>("Gold", rect), Add<RectTransform>("Cash", rect) };
        tabs.SetSelection(1);
        return tabs;
    }

    public static RectTransform MessageBox()
    {
        // The box is registered under MenuManager.MessageBoxMenu with Title, Message and Okay
        // children.
        RectTransform box = Menu(MenuManager.MessageBoxMenu);
        Add<Text>("Title", box);
        Add<Text>("Message", box);
        Add<UIButton>("Okay", box);
        return box;
    }

    /// <summary>
    /// Each call appends to Database.Instance.Commanders, so call order sets the index: the first
    /// commander is 0 and the second is 1. That index matches CommanderUI.index and the saved
    /// "&lt;int&gt;1&lt;/int&gt;". Locked defaults to true. Both sprites are set so the tests can
    /// tell Avatar from AvatarBW by reference.
    /// </summary>
    public static CommanderDataObject Commander(string name, bool locked = true)
    {
        CommanderDataObject data = ScriptableObject.CreateInstance<CommanderDataObject>();
        data.Name = name;
        data.Locked = locked;
        data.Avatar = new Sprite();
        data.AvatarBW = new Sprite();
        Database.Instance.Commanders.Add(data);
        return data;
    }

    public static PlayerShipData ShipData()
    {
        // Ship data starts unlocked, and tests lock a ship themselves where needed.
        PlayerShipData data = ScriptableObject.CreateInstance<PlayerShipData>();
        data.Locked = false;
        return data;
    }

    /// <summary>A Database ship of that id: hull with skin materials and a flag.</summary>
    public static void Ship(string id, PlayerShipData data)
    {
        // This is the hull model: ShipObject carries the data, and ShipInfo points at the
        // MeshRenderer whose shared material the skin tests compare. VariableMaterials lists that
        // same renderer.
        GameObject ship = new GameObject("Model");
        ship.SetActive(false);
        ship.AddComponent<ShipObject>().ShipData = data;
        ShipInfo info = ship.AddComponent<ShipInfo>();
        info.MeshRenderer = ship.AddComponent<MeshRenderer>();
        info.MeshRenderer.sharedMaterial = new Material((Shader)null);
        ship.AddComponent<VariableMaterials>().Renderers = new Renderer[] { info.MeshRenderer };
        // The Flag child has its own SkinnedMeshRenderer material, and the flag shop tests read
        // its mainTexture.
        Add<SkinnedMeshRenderer>("Flag", ship.transform).sharedMaterial = new Material((Shader)null);
        ship.transform.Find("Flag").gameObject.AddComponent<Flag>();
        Prefab(ship.transform);
        // Ships are appended to Tanks, so the order of Ship calls is the order the garage browses:
        // in the browsing test Alpha is 0, Bravo is 1 and T1 is 2.
        Database.Instance.Tanks.Add(new Database.Tank { ID = id, Prefab = ship });
    }

    /// <summary>
    /// The garage under the key "Shop" with the Database ship "T1" added last, spawned from its
    /// GaragePlayer prefab and shown at the first frame after it is woken.
    /// </summary>
    public static GarageMenu Garage(PlayerShipData data, bool wake = true)
    {
        Ship("T1", data);
        GaragePlayer player = Inactive<GaragePlayer>("GaragePlayer");
        // selectedShader is a new shader that the upgrade preview test compares with the hull
        // material's shader.
        player.selectedShader = new Shader();
        player.SpawnParent = Add<RectTransform>("SpawnParent", player);
        Prefab(player);

        GarageMenu garage = Inactive<GarageMenu>("Garage");
        garage.Key = "Shop";
        garage.ItemPrefab = player;
        // Passing wake as false lets the caller attach stats bars or labels first, then activate
        // the garage and run its first frame itself.
        garage.gameObject.SetActive(wake);
        if (wake)
            EngineLoop.Frame();
        return garage;
    }

    public static ShipStats SavedStats()
    {
        // Reads the stats saved for ship T1, stored as XML under "T1_Stats".
        return SerializeToString.XmlDeserializeFromString<ShipStats>(SecurePlayerPrefs.GetString("T1_Stats", string.Empty));
    }

    public static void SaveStats(ShipStats stats)
    {
        SecurePlayerPrefs.SetString("T1_Stats", SerializeToString.XmlSerializeToString(stats));
    }

    public static List<string> SavedList(string key)
    {
        // The skin test asserts null before any purchase, so a list that was never saved reads
        // back as null here.
        return SerializeToString.XmlDeserializeFromString<List<string>>(SecurePlayerPrefs.GetString(key, string.Empty));
    }

    /// <summary>A shop page of the given number of slots, woken after setup.</summary>
    public static T Customization<T>(int slots, System.Action<T> setup = null) where T : CustomizationUI
    {
        // Each page spawns TotalItems copies of this SkinItem prefab under SpawnParent, which is
        // the page itself, so Slots finds them as its children.
        SkinItem item = Inactive<SkinItem>("SkinItem");
        item.PriceText = Add<Text>("Price", item);
        item.EquipButton = Add<UIButton>("Equip", item);
        item.PreviewButton = Add<UIButton>("Preview", item);
        item.SelectedButton = Add<UIButton>("Selected", item);
        Prefab(item);

        T ui = Inactive<T>(typeof(T).Name);
        ui.TotalItems = slots;
        ui.SpawnParent = ui.transform;
        ui.SkinItemPrefab = item;
        ui.PageCountText = Add<Text>("Page", ui);
        ui.NextButton = Add<UIButton>("Next", ui);
        // The page's PreviewButton is the previous-page button, separate from each slot's own
        // PreviewButton.
        ui.PreviewButton = Add<UIButton>("Previous", ui);
        ui.BuyButton = Button("Buy", ui);
        ui.VideoAdButton = Add<UIButton>("Video", ui);
        // setup runs before activation, so any fields it adds are present when the page wakes.
        if (setup != null)
            setup(ui);
        ui.gameObject.SetActive(true);
        return ui;
    }

    public static SkinItem[] Slots(Component ui)
    {
        // Inactive slots are included because a page hides slots it has nothing to show for; page
        // 2 of three skins leaves slot 1 inactive.
        return ui.GetComponentsInChildren<SkinItem>(true);
    }
}

public class ShopTests : GameTest
{
    static void Click(UIButton button)
    {
        ShopScene.Click(button);
    }

    static CommanderUI CommanderCard(int index)
    {
        // index picks the commander by the order of ShopScene.Commander calls. Each card gets Gold
        // and Cash buy buttons with price text, and a Select button.
        CommanderUI card = ShopScene.Inactive<CommanderUI>("Commander" + index);
        card.index = index;
        card.Avatar = ShopScene.Add<Image>("Avatar", card);
        card.Selected = ShopScene.Add<Image>("Selected", card);
        card.HardCurrencyButton = ShopScene.Button("Gold", card);
        card.SoftCurrencyButton = ShopScene.Button("Cash", card);
        card.SelectButton = ShopScene.Add<UIButton>("Select", card);
        card.gameObject.SetActive(true);
        return card;
    }

    // J6
    [Fact]
    public void CommanderCardBuysTheCommanderForCashThenSelectsItForTheCurrentCard()
    {
        Boot();
        // Rookie, unlocked, becomes commander 0 and the current commander. Ace, locked, is
        // commander 1.
        ShopScene.Commander("Rookie", false);
        CommanderDataObject ace = ShopScene.Commander("Ace");
        ace.SoftCurrency = 1000;
        ace.HardCurrency = 5;
        ace.PrimaryGun = 0.6f;
        ace.Rank = 3;
        CurrentCommanderUI current = ShopScene.Inactive<CurrentCommanderUI>("Current");
        current.Name = ShopScene.Add<Text>("Name", current);
        current.PrimaryGunText = ShopScene.Add<Text>("Primary", current);
        current.Rank = ShopScene.Add<Text>("Rank", current);
        current.ArmorObject = ShopScene.Add<RectTransform>("Armor", current).gameObject;
        current.gameObject.SetActive(true);
        // 1500 cash covers Ace's 1000 price, which is shown grouped as "1,000" and leaves 500
        // after the purchase.
        Account.Instance.SoftCurrency = 1500;
        CommanderUI card = CommanderCard(1);

        Assert.Equal("Rookie", current.Name.text);
        Assert.Equal("1,000", card.SoftCurrencyButton.Text.text);
        Assert.False(card.SelectButton.Interactable);
        // A locked commander shows AvatarBW. After the purchase the card shows Avatar, hides both
        // buy buttons, and index 1 is saved in the XML list under "UnlockedCommandors".
        Assert.Same(ace.AvatarBW, card.Avatar.sprite);

        Click(card.SoftCurrencyButton);
        Assert.Equal(500, Account.Instance.SoftCurrency);
        Assert.Contains("<int>1</int>", SecurePlayerPrefs.GetString("UnlockedCommandors", ""));
        Assert.False(card.SoftCurrencyButton.gameObject.activeSelf);
        Assert.False(card.HardCurrencyButton.gameObject.activeSelf);
        Assert.Same(ace.Avatar, card.Avatar.sprite);

        // Selecting saves CurrentCommandorIndex as 1, marks the card selected and fills the
        // current commander panel with Ace's name, gun text and rank.
        Click(card.SelectButton);
        Assert.Equal(1, SecurePlayerPrefs.GetInt("CurrentCommandorIndex", 0));
        Assert.True(card.Selected.gameObject.activeSelf);
        Assert.Equal("Ace", current.Name.text);
        Assert.Equal("+ 3", current.PrimaryGunText.text);
        Assert.Equal("3", current.Rank.text);
        Assert.False(current.ArmorObject.activeSelf);
    }

    [Fact]
    public void CommanderStaysLockedWhenGoldIsShortAndAnUnlockedOneNeedsNoPurchase()
    {
        Boot();
        // The Shop menu is registered first so the refused purchase can be seen not to change the
        // current menu.
        ShopScene.ShopMenu();
        ShopScene.Commander("Rookie", false);
        ShopScene.Commander("Ace").HardCurrency = 5;
        CommanderUI rookie = CommanderCard(0);
        CommanderUI ace = CommanderCard(1);
        // 4 gold against a price of 5 is refused: there is no charge, Ace stays locked, and the
        // menu stays "Shop".
        Account.Instance.HardCurrency = 4;

        Click(ace.HardCurrencyButton);
        Assert.False(Account.Instance.ContainsCommandor(1));
        Assert.Equal(4, Account.Instance.HardCurrency);
        Assert.Equal("Shop", MenuManager.Instance.CurrentMenu.Id);
        Assert.False(ace.SoftCurrencyButton.gameObject.activeSelf);
        // Rookie is already unlocked, so its card has no gold button, can be selected, and starts
        // marked as the selected commander.
        Assert.True(rookie.SelectButton.Interactable);
        Assert.False(rookie.HardCurrencyButton.gameObject.activeSelf);
        Assert.True(rookie.Selected.gameObject.activeSelf);
    }

    /// <summary>Armor row of the upgrade menu: prices per level, a 5-segment bar, a toggle group of two rows.</summary>
    static UpgradeItemUI UpgradeRow(GarageMenu garage, ShipStatsUI stats, int toggleIndex, int selected)
    {
        UIToggleGroup group = ShopScene.Inactive<UIToggleGroup>("Rows");
        // selected is the group's starting row and toggleIndex is the row this item answers to.
        // With toggleIndex 1 and selected 0 the item starts unselected, and the preview test
        // passes 0 and 1 so that clicking button 0 selects it.
        group.UIButtons = new[] { ShopScene.Add<UIButton>("Row0", group), ShopScene.Add<UIButton>("Row1", group) };
        group.SelectedIndex = selected;
        group.gameObject.SetActive(true);
        UpgradeItemUI row = ShopScene.Inactive<UpgradeItemUI>("Armor");
        row.SlotType = UpgradeSlotType.Armor;
        row.GarageMenu = garage;
        row.ShipStatsUI = stats;
        row.UIToggleGroup = group;
        row.ToggleGroupIndex = toggleIndex;
        // There is one image per level: level 1 shows image 0 and level 5 shows image 4. At level
        // 0 none is active.
        row.UpgradeBarImages = new Image[5];
        for (int i = 0; i < 5; i++)
            row.UpgradeBarImages[i] = ShopScene.Add<Image>("Bar" + i, row);
        row.UpradeButton = ShopScene.Button("Upgrade", row);
        row.GoldIcon = ShopScene.Add<Image>("Gold", row).gameObject;
        row.MoneyIcon = ShopScene.Add<Image>("Money", row).gameObject;
        row.gameObject.SetActive(true);
        return row;
    }

    /// <summary>Ship with armor 0.2..0.7 priced 100, 200 cash then 300, 400, 500 gold; commander armor 0.4.</summary>
    static GarageMenu UpgradeGarage(out ShipStatsUI stats)
    {
        PlayerShipData data = ShopScene.ShipData();
        data.ArmorLvlMin = 0.2f;
        data.ArmorLvlMax = 0.7f;
        PlayerShipData.UpgradeInfo armor = new PlayerShipData.UpgradeInfo { UpgradeSlot = UpgradeSlotType.Armor };
        armor.UpgradeCurrencys = new PlayerShipData.UpgradeCurrency[5];
        // Level i+1 costs 100*(i+1): levels 1 and 2 (100, 200) are paid in soft currency and
        // levels 3 to 5 (300, 400, 500) in hard currency.
        for (int i = 0; i < 5; i++)
            armor.UpgradeCurrencys[i] = new PlayerShipData.UpgradeCurrency { Currency = 100 * (i + 1), CurrencyType = i < 2 ? CurrencyType.SoftCurrency : CurrencyType.HardCurrency };
        data.UpgradeItems = new[] { armor };
        ShopScene.Commander("Rookie", false).Armor = 0.4f;
        // The garage stays asleep until its stats bar exists, then wakes and gets its first frame.
        GarageMenu garage = ShopScene.Garage(data, false);
        stats = ArmorStats(garage);
        garage.gameObject.SetActive(true);
        EngineLoop.Frame();
        return garage;
    }

    /// <summary>The armor stats bar of the garage, woken at once.</summary>
    static ShipStatsUI ArmorStats(GarageMenu garage)
    {
        ShipStatsUI stats = ShopScene.Inactive<ShipStatsUI>("ArmorStats");
        stats.SlotType = UpgradeSlotType.Armor;
        stats.GarageMenu = garage;
        stats.Level = ShopScene.Add<Text>("Level", stats);
        stats.BarValue = ShopScene.Add<Text>("Value", stats);
        stats.Captain = ShopScene.Add<Image>("Captain", stats);
        stats.LevelSliderCurrent = ShopScene.Add<Image>("Current", stats);
        stats.LevelSliderUpgrade = ShopScene.Add<Image>("Upgrade", stats);
        stats.gameObject.SetActive(true);
        return stats;
    }

    // J7
    [Fact]
    public void UpgradeButtonBuysALevelOfTheSlotSavesShipStatsAndTheStatsBarFollows()
    {
        Boot();
        ShipStatsUI stats;
        GarageMenu garage = UpgradeGarage(out stats);
        UpgradeItemUI row = UpgradeRow(garage, stats, 1, 0);
        Account.Instance.SoftCurrency = 1000;
        // At level 0 the button shows the 100 price with the money icon.
        Assert.Equal("100", row.UpradeButton.Text.text);
        Assert.True(row.MoneyIcon.activeSelf);
        Assert.False(row.GoldIcon.activeSelf);
        Assert.False(row.UpgradeBarImages[0].gameObject.activeSelf);

        Click(row.UpradeButton);
        EngineLoop.Frames(30);
        // One click plus 30 frames costs 100 of 1000 cash and saves armor level 1. The next price
        // shown is 200.
        Assert.Equal(900, Account.Instance.SoftCurrency);
        Assert.Equal(1, ShopScene.SavedStats().GetUpgrade(UpgradeSlotType.Armor).Level);
        Assert.True(row.UpgradeBarImages[0].gameObject.activeSelf);
        Assert.False(row.UpgradeBarImages[1].gameObject.activeSelf);
        Assert.Equal("200", row.UpradeButton.Text.text);
        Assert.Equal("LVL\n<Size=30>1</size>", stats.Level.text);
        // At level 1 LevelSliderCurrent fills to 0.3, one fifth of the way from ArmorLvlMin 0.2 to
        // ArmorLvlMax 0.7. The bar value reads 32, matching a Captain fill of 0.32.
        Assert.Equal(0.3f, stats.LevelSliderCurrent.fillAmount, 3);
        Assert.Equal("32", stats.BarValue.text);
        Assert.Equal(0.32f, stats.Captain.fillAmount, 3);

        // A stats bar built after the purchase must show the same level-1 values, taken from state
        // that already exists rather than from the purchase as it happened.
        ShipStatsUI late = ArmorStats(garage);
        EngineLoop.Frames(30);
        Assert.Equal("LVL\n<Size=30>1</size>", late.Level.text);
        Assert.Equal(0.3f, late.LevelSliderCurrent.fillAmount, 3);
        Assert.Equal("32", late.BarValue.text);
        Assert.Equal(0.32f, late.Captain.fillAmount, 3);
    }

    [Fact]
    public void UpgradePriceFollowsTheLevelInItsCurrencyAndTheSlotEndsFullAtFive()
    {
        Boot();
        ShopScene.ShopMenu();
        // Armor is saved at level 4 before the garage wakes, so the next level's price is 500 in
        // hard currency and the gold icon shows.
        ShipStats saved = CharacterShip.CreateDefaultShipsStats();
        saved.Unlocked = true;
        saved.GetUpgrade(UpgradeSlotType.Armor).Level = 4;
        ShopScene.SaveStats(saved);
        ShipStatsUI stats;
        UpgradeItemUI row = UpgradeRow(UpgradeGarage(out stats), stats, 1, 0);
        Assert.Equal("500", row.UpradeButton.Text.text);
        Assert.True(row.GoldIcon.activeSelf);
        Assert.False(row.MoneyIcon.activeSelf);

        // 1000 cash can't pay a gold-priced level, so the level stays 4 and the menu stays "Shop".
        Account.Instance.SoftCurrency = 1000;
        Click(row.UpradeButton);
        Assert.Equal(4, ShopScene.SavedStats().GetUpgrade(UpgradeSlotType.Armor).Level);
        Assert.Equal("Shop", MenuManager.Instance.CurrentMenu.Id);

        // Exactly 500 gold buys level 5 and leaves 0. The slot then reads "Full", the button is
        // disabled, no currency icon shows, and the last bar image is active.
        Account.Instance.HardCurrency = 500;
        Click(row.UpradeButton);
        Assert.Equal(0, Account.Instance.HardCurrency);
        Assert.Equal(5, ShopScene.SavedStats().GetUpgrade(UpgradeSlotType.Armor).Level);
        Assert.Equal("Full", row.UpradeButton.Text.text);
        Assert.False(row.UpradeButton.Interactable);
        Assert.False(row.GoldIcon.activeSelf);
        Assert.True(row.UpgradeBarImages[4].gameObject.activeSelf);
    }

    [Fact]
    public void NextAndPreviousBrowseTheShipsAndOnlyAnUnlockedOneBecomesTheAccountShip()
    {
        Boot();
        // Bravo is locked. T1 is unlocked through its saved stats with armor level 2, while Alpha
        // has no saved stats and shows level 0.
        PlayerShipData alpha = ShopScene.ShipData(), bravo = ShopScene.ShipData(), t1 = ShopScene.ShipData();
        alpha.UIFriendlyName = "Alpha";
        bravo.UIFriendlyName = "Bravo";
        bravo.Locked = true;
        t1.UIFriendlyName = "Tiger";
        ShopScene.Ship("Alpha", alpha);
        ShopScene.Ship("Bravo", bravo);
        ShopScene.Commander("Rookie", false);
        ShipStats saved = CharacterShip.CreateDefaultShipsStats();
        saved.Unlocked = true;
        saved.GetUpgrade(UpgradeSlotType.Armor).Level = 2;
        ShopScene.SaveStats(saved);
        GarageMenu garage = ShopScene.Garage(t1, false);
        CurrentShipUI shipName = ShopScene.Inactive<CurrentShipUI>("ShipName");
        shipName.NameTexts = new[] { ShopScene.Add<Text>("Name", shipName) };
        shipName.Flags = new Image[0];
        garage.gameObject.SetActive(true);
        shipName.gameObject.SetActive(true);
        // woken after the garage, as Unity may order them
        ShipStatsUI stats = ArmorStats(garage);
        EngineLoop.Frame();
        Assert.Equal("Alpha", shipName.NameTexts[0].text);
        Assert.Equal("LVL\n<Size=30>0</size>", stats.Level.text);

        // Browsing shows each ship's name, and only the shown item is active. CurrentShipIndex
        // changes only for unlocked ships, so locked Bravo leaves it at 0 and T1 sets it to 2.
        garage.Next();
        Assert.Equal("Bravo", shipName.NameTexts[0].text);
        Assert.True(garage.Items[1].gameObject.activeSelf);
        Assert.False(garage.Items[0].gameObject.activeSelf);
        Assert.Equal(0, Account.Instance.CurrentShipIndex);
        garage.Next();
        Assert.Equal("LVL\n<Size=30>2</size>", stats.Level.text);
        Assert.Equal(2, Account.Instance.CurrentShipIndex);
        // Next from the last ship wraps to Alpha, and Previous from Alpha wraps back to T1.
        garage.Next();
        Assert.Equal("Alpha", shipName.NameTexts[0].text);
        Assert.Equal(0, Account.Instance.CurrentShipIndex);
        garage.Previous();
        Assert.Equal("Tiger", shipName.NameTexts[0].text);
        Assert.Equal(2, Account.Instance.CurrentShipIndex);
    }

    [Fact]
    public void SelectingAnUpgradeRowPreviewsTheNextLevelOnTheShipAndBarUntilDeselected()
    {
        Boot();
        ShipStatsUI stats;
        GarageMenu garage = UpgradeGarage(out stats);
        UpgradeItemUI row = UpgradeRow(garage, stats, 0, 1);
        Renderer hull = garage.CurrentItem.ShipInfo.MeshRenderer;
        Material paint = hull.sharedMaterial;

        // Clicking row 0 selects this item and previews the next level. Bar image 0 appears in
        // LockedColor, LevelSliderUpgrade fills to level 1's 0.3, and the hull material takes the
        // garage item's selectedShader.
        Click(row.UIToggleGroup.UIButtons[0]);
        EngineLoop.Frames(60);
        Assert.True(row.UpgradeBarImages[0].gameObject.activeSelf);
        Assert.Equal(row.LockedColor, row.UpgradeBarImages[0].color);
        Assert.Equal(0.3f, stats.LevelSliderUpgrade.fillAmount, 3);
        Assert.Same(garage.CurrentItem.selectedShader, hull.sharedMaterial.shader);

        // Selecting the other row ends the preview: the bar is hidden, the upgrade fill drops to
        // 0, and the hull gets back the very same material object it had before.
        Click(row.UIToggleGroup.UIButtons[1]);
        EngineLoop.Frames(60);
        Assert.False(row.UpgradeBarImages[0].gameObject.activeSelf);
        Assert.Equal(0f, stats.LevelSliderUpgrade.fillAmount);
        Assert.Same(paint, hull.sharedMaterial);
    }

    static Skin Skin(string id, int cost)
    {
        // Each skin gets its own material named after its id, so the hull's shared material can be
        // compared by reference.
        Material paint = new Material((Shader)null);
        paint.name = id;
        return new Skin { Id = id, Cost = cost, SkinMaterial = paint, Sprite = new ResourceSprite() };
    }

    static GarageMenu SkinGarage(params Skin[] skins)
    {
        PlayerShipData data = ShopScene.ShipData();
        // Skins are set on T1's data. In these tests skin 0 is the equipped Default, costing 0.
        data.Skins = skins;
        return ShopScene.Garage(data);
    }

    // J8
    [Fact]
    public void SkinShopPreviewsASkinAndBuysItForGoldUnlockedEquippedAndSaved()
    {
        Boot();
        ShopScene.ShopMenu();
        Skin red = Skin("Red", 10);
        GarageMenu garage = SkinGarage(Skin("Default", 0), red);
        Renderer hull = garage.CurrentItem.ShipInfo.MeshRenderer;
        SkinUI ui = ShopScene.Customization<SkinUI>(2);
        SkinItem[] slots = ShopScene.Slots(ui);
        // Default shows as selected, and Red shows its preview button with price 10.
        Assert.True(slots[0].SelectedButton.gameObject.activeSelf);
        Assert.True(slots[1].PreviewButton.gameObject.activeSelf);
        Assert.Equal("10", slots[1].PriceText.text);

        // Previewing puts Red's material on the hull and shows the buy button with Red's price.
        Click(slots[1].PreviewButton);
        Assert.Same(red.SkinMaterial, hull.sharedMaterial);
        Assert.True(ui.BuyButton.gameObject.activeSelf);
        Assert.Equal("10", ui.BuyButton.Text.text);

        // 9 gold is one short of 10, so nothing is saved under "UnlockedSkins" and the menu stays
        // "Shop".
        Account.Instance.HardCurrency = 9;
        Click(ui.BuyButton);
        Assert.Null(ShopScene.SavedList("UnlockedSkins"));
        Assert.Equal("Shop", MenuManager.Instance.CurrentMenu.Id);

        // Buying leaves 15 - 10 = 5 gold and both unlocks and equips Red. The Selected and Equip
        // buttons swap between the two slots, the buy button hides, and leaving the page keeps Red
        // on the hull.
        Account.Instance.HardCurrency = 15;
        Click(ui.BuyButton);
        Assert.Equal(5, Account.Instance.HardCurrency);
        Assert.Equal(new[] { "Red" }, ShopScene.SavedList("UnlockedSkins"));
        Assert.Equal("Red", ShopScene.SavedStats().SkinId);
        Assert.True(slots[1].SelectedButton.gameObject.activeSelf);
        Assert.True(slots[0].EquipButton.gameObject.activeSelf);
        Assert.False(ui.BuyButton.gameObject.activeSelf);
        ui.gameObject.SetActive(false);
        Assert.Same(red.SkinMaterial, hull.sharedMaterial);
    }

    [Fact]
    public void PreviewedSkinIsPutBackOnLeavingAndARewardedVideoUnlocksIt()
    {
        Boot();
        Skin plain = Skin("Default", 0);
        GarageMenu garage = SkinGarage(plain, Skin("Red", 10));
        Renderer hull = garage.CurrentItem.ShipInfo.MeshRenderer;
        SkinUI ui = ShopScene.Customization<SkinUI>(2);
        SkinItem[] slots = ShopScene.Slots(ui);
        Click(slots[1].PreviewButton);
        // Leaving the page after a preview puts the equipped Default material back on the hull.
        ui.gameObject.SetActive(false);
        Assert.Same(plain.SkinMaterial, hull.sharedMaterial);

        ui.gameObject.SetActive(true);
        Click(slots[1].PreviewButton);
        Assert.True(ui.VideoAdButton.gameObject.activeSelf);
        // The rewarded video unlocks and equips the previewed Red after two frames without
        // spending any gold.
        Click(ui.VideoAdButton);
        EngineLoop.Frames(2);
        Assert.Equal(new[] { "Red" }, ShopScene.SavedList("UnlockedSkins"));
        Assert.Equal("Red", ShopScene.SavedStats().SkinId);
        Assert.Equal(0, Account.Instance.HardCurrency);
    }

    [Fact]
    public void SkinPagesShowTheirShareOfTheSkins()
    {
        Boot();
        SkinGarage(Skin("Default", 0), Skin("Red", 10), Skin("Blue", 20));
        SkinUI ui = ShopScene.Customization<SkinUI>(2);
        SkinItem[] slots = ShopScene.Slots(ui);
        // On page 1 of three skins in slots of two, the previous-page button is disabled.
        Assert.False(ui.PreviewButton.Interactable);

        Click(ui.NextButton);
        // Page 2 holds only Blue, priced 20, in slot 0 and hides slot 1. Next is disabled on the
        // last page.
        Assert.Equal("PAGE 2/2", ui.PageCountText.text);
        Assert.False(ui.NextButton.Interactable);
        Assert.Equal("20", slots[0].PriceText.text);
        Assert.False(slots[1].gameObject.activeSelf);
        Assert.True(ui.PreviewButton.Interactable);

        Click(ui.PreviewButton);
        Assert.Equal("10", slots[1].PriceText.text);
        Assert.True(slots[1].gameObject.activeSelf);
    }

    [Fact]
    public void FlagShopPreviewsAndBuysAFlagForGoldShownOnTheShipAndPutBackOnLeaving()
    {
        Boot();
        foreach (string id in new[] { "Default", "UK", "US" })
            Database.Instance.Flags.Add(new Database.Flag { ID = id, Texture = new Texture() });
        GarageMenu garage = ShopScene.Garage(ShopScene.ShipData());
        Renderer flag = garage.CurrentItem.GetComponentInChildren<SkinnedMeshRenderer>();
        FlagsUI ui = ShopScene.Customization<FlagsUI>(3);
        SkinItem[] slots = ShopScene.Slots(ui);
        Assert.Equal("PAGE 1/1", ui.PageCountText.text);
        Assert.Equal("20", slots[1].PriceText.text);

        // Previewing a flag puts its texture on the flag material, and buying UK for 20 gold
        // leaves 0 and saves it as unlocked and equipped.
        Click(slots[1].PreviewButton);
        Assert.Same(Database.Instance.Flags[1].Texture, flag.sharedMaterial.mainTexture);
        Account.Instance.HardCurrency = 20;
        Click(ui.BuyButton);
        Assert.Equal(0, Account.Instance.HardCurrency);
        Assert.Equal(new[] { "UK" }, ShopScene.SavedList("UnlockedFlags"));
        Assert.Equal("UK", ShopScene.SavedStats().FlagId);
        Assert.True(slots[1].SelectedButton.gameObject.activeSelf);

        Click(slots[2].PreviewButton);
        Assert.Same(Database.Instance.Flags[2].Texture, flag.sharedMaterial.mainTexture);
        // Leaving after previewing US restores the bought UK texture, not Default.
        ui.gameObject.SetActive(false);
        Assert.Same(Database.Instance.Flags[1].Texture, flag.sharedMaterial.mainTexture);
    }

    [Fact]
    public void AnItemBoughtOnTheSecondPageStaysHighlightedInEachShop()
    {
        Boot();
        foreach (string id in new[] { "Default", "UK", "US" })
        {
            Database.Instance.Flags.Add(new Database.Flag { ID = id, Texture = new Texture() });
            SpecialGun gun = ScriptableObject.CreateInstance<SpecialGun>();
            // ID and Name are both set to the flag id plus "Gun", one gun per flag.
            gun.ID = gun.Name = id + "Gun";
            Database.Instance.SpecialGuns.Add(gun);
        }
        SkinGarage(Skin("Default", 0), Skin("Red", 10), Skin("Blue", 20));
        Account.Instance.HardCurrency = 100;
        // Three items on pages of two, so Next leads to a page whose slot 0 holds the third item.
        // 100 gold covers each purchase. ui.name, the page type's name, is the assertion message,
        // so a failure names the shop.
        foreach (CustomizationUI ui in new CustomizationUI[] { ShopScene.Customization<SkinUI>(2), ShopScene.Customization<FlagsUI>(2), ShopScene.Customization<WeaponsUI>(2) })
        {
            SkinItem slot = ShopScene.Slots(ui)[0];
            bool highlighted = false;
            // Selected is an event with a bool. The test requires it to have been raised with true
            // after the buy, not just the SelectedButton shown.
            slot.Selected.AddListener(value => highlighted = value);
            Click(ui.NextButton);
            Click(slot.PreviewButton);
            Click(ui.BuyButton);
            Assert.True(slot.SelectedButton.gameObject.activeSelf);
            Assert.True(highlighted, ui.name);
        }
    }

    [Fact]
    public void WeaponShopBuysAGunInItsOwnCurrencyEquipsItAndShowsItsStats()
    {
        Boot();
        SpecialGun mortar = ScriptableObject.CreateInstance<SpecialGun>();
        mortar.ID = mortar.Name = "Mortar";
        // Mortar's CurrencyType is left at its default and shows the soft currency icon. Laser is
        // set to hard currency.
        mortar.Price = 500;
        mortar.Duration = 5;
        mortar.DamageUI = 0.8f;
        mortar.TurretType = TurretType.GrenadeLauncher_1;
        SpecialGun laser = ScriptableObject.CreateInstance<SpecialGun>();
        laser.ID = laser.Name = "Laser";
        laser.CurrencyType = CurrencyType.HardCurrency;
        laser.TurretType = TurretType.HomingRocket_1;
        Database.Instance.SpecialGuns.AddRange(new[] { mortar, laser });
        GarageMenu garage = ShopScene.Garage(ShopScene.ShipData());
        WeaponsUI ui = ShopScene.Customization<WeaponsUI>(2, w =>
        {
            w.NameText = ShopScene.Add<Text>("Name", w);
            w.DurationText = ShopScene.Add<Text>("Duration", w);
            w.Damage = ShopScene.Add<Image>("Damage", w);
            w.CurrentCurrency = ShopScene.Add<Image>("Currency", w);
            w.SoftCurrencyIcon = new Sprite();
            w.HardCurrencyIcon = new Sprite();
        });
        SkinItem[] slots = ShopScene.Slots(ui);
        Assert.Equal("PAGE 1/1", ui.PageCountText.text);

        Click(slots[0].PreviewButton);
        Assert.Equal("Mortar", ui.NameText.text);
        Assert.Equal("5 sec", ui.DurationText.text);
        Assert.Equal("500", ui.BuyButton.Text.text);
        Assert.Same(ui.SoftCurrencyIcon, ui.CurrentCurrency.sprite);
        // 600 - 500 leaves 100 after buying Mortar, which is saved as unlocked and equipped. Its
        // DamageUI of 0.8 becomes the Damage fill.
        Account.Instance.SoftCurrency = 600;
        Click(ui.BuyButton);
        EngineLoop.Frames(60);
        Assert.Equal(100, Account.Instance.SoftCurrency);
        Assert.Equal(new[] { "Mortar" }, ShopScene.SavedList("UnlockedWeapons"));
        Assert.Equal("Mortar", ShopScene.SavedStats().SpecialGunId);
        Assert.Equal(0.8f, ui.Damage.fillAmount, 3);

        // Previewing Laser switches the currency icon and the ship's SpecialGunType. Leaving the
        // page restores the bought Mortar's GrenadeLauncher_1.
        Click(slots[1].PreviewButton);
        Assert.Same(ui.HardCurrencyIcon, ui.CurrentCurrency.sprite);
        Assert.Equal(TurretType.HomingRocket_1, garage.CurrentItem.SpecialGunType);
        ui.gameObject.SetActive(false);
        Assert.Equal(TurretType.GrenadeLauncher_1, garage.CurrentItem.SpecialGunType);
    }

    // J9
    [Fact]
    public void BuyingASpecialPowerAddsStockThatIsSavedAndShown()
    {
        Boot();
        PurchaseSpecialPower buy = ShopScene.Inactive<PurchaseSpecialPower>("BuyAirstrike");
        buy.SpecialType = SpecialType.Airstrike;
        buy.Price = 300;
        buy.PowerUpAmount = 2;
        buy.PriceText = ShopScene.Add<Text>("Price", buy);
        buy.gameObject.SetActive(true);
        SpecialPowerNotification note = ShopScene.Inactive<SpecialPowerNotification>("Airstrikes");
        note.SpecialType = SpecialType.Airstrike;
        note.NotificationText = ShopScene.Add<Text>("Count", note);
        note.gameObject.SetActive(true);
        // An empty stock shows "0" in EmptyColor. Once there is stock the text turns NormalColor.
        Assert.Equal("0", note.NotificationText.text);
        Assert.Equal(note.EmptyColor, note.NotificationText.color);
        Account.Instance.SoftCurrency = 500;

        // The first click pays 300 of 500 and adds PowerUpAmount 2. The second is refused because
        // 200 is below 300, so the stock ends at 2, not 4.
        Click(buy.GetComponent<UIButton>());
        Click(buy.GetComponent<UIButton>());
        Assert.Equal(200, Account.Instance.SoftCurrency);
        Assert.Equal("2", note.NotificationText.text);
        Assert.Equal(note.NormalColor, note.NotificationText.color);
        Assert.Equal("300", buy.PriceText.text);

        // After a reset and boot the account holds the stock of 2 in SpecialPowerAmounts.
        EngineLoop.Reset();
        Boot();
        Assert.Equal(2, Account.Instance.SpecialPowerAmounts[SpecialType.Airstrike]);
    }

    [Fact]
    public void SpecialPowerButtonsSpendOneOfTheStockAndTheFlamethrowerTankNeedsNone()
    {
        // One missile is saved before Boot, so the label shows "1" once the powers have woken and
        // a frame has run.
        SecurePlayerPrefs.SetInt("Missile", 1);
        Boot();
        // A tank with the id UK_Crocodile is added to the Database before the powers wake.
        Database.Instance.Tanks.Add(new Database.Tank { ID = "UK_Crocodile" });
        SpecialPowers powers = ShopScene.Inactive<SpecialPowers>("Specials");
        foreach (SpecialType type in new[] { SpecialType.Missile, SpecialType.Flamethrower })
        {
            SpecialPowers.Power power = new SpecialPowers.Power { Type = type, Button = ShopScene.Add<UIButton>(type + "Button", powers) };
            power.Label = ShopScene.Add<Text>(type + "Count", powers);
            power.Infinity = ShopScene.Add<Image>(type + "Infinity", powers).gameObject;
            // Each power pairs a button, a count label and an Infinity marker that starts hidden.
            power.Infinity.SetActive(false);
            powers.Specials.Add(power);
        }
        powers.gameObject.SetActive(true);
        EngineLoop.Frame();
        List<SpecialType> used = new List<SpecialType>();
        EventManager.GenericDoubleDelegate<SpecialType, int> onUsed = (type, amount) => used.Add(type);
        Assert.Equal("1", powers.Specials[0].Label.text);

        // The handler is attached only around the clicks and removed afterwards, so it does not
        // stay on the static event. With a missile stock of 1, two missile clicks raise one event,
        // and the flamethrower raises one with no stock at all.
        EventManager.OnSpecialUsed += onUsed;
        Click(powers.Specials[0].Button);
        Click(powers.Specials[0].Button);
        Click(powers.Specials[1].Button);
        EventManager.OnSpecialUsed -= onUsed;
        Assert.Equal(new[] { SpecialType.Missile, SpecialType.Flamethrower }, used);
        Assert.Equal("0", powers.Specials[0].Label.text);
        Assert.Equal(powers.EmptyColor, powers.Specials[0].Label.color);
        // The spent missile label turns EmptyColor, and the flamethrower shows its Infinity
        // marker.
        Assert.True(powers.Specials[1].Infinity.activeSelf);
    }
}
