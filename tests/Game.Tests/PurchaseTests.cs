/*
 * Tests for the game's in-app purchase flow, from buy buttons and shop pages to ship unlocks and
 * daily special offers. IapScene builds scene objects inactive, sets their fields, then activates
 * them, so each component's start-up code sees a complete setup. Each test calls Boot, places
 * products under IAPManager.Instance, and then checks UI text, account balances and saved state. A
 * purchase goes through BillingService, and the first test shows it failing until
 * MarkNextPurchasePaid is called for that id. Tests that check persistence call EngineLoop.Reset
 * and Boot again, then rebuild their objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BattleShip.IAP;
using Billing;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using WelbeVel.Garage;
using WelbeVel.IAP;
using WelbeVel.IAP.Products;
using WelbeVel.IAP.SpecialOffers;
using WelbeVel.IAP.SpecialOffers.UI;
using WelbeVel.IAP.UI;
using WelbeVel.Serialize;
using WelbeVel.TimeHelper;
using WelbeVel.UI;
using Xunit;

/// <summary>
/// Scene pieces of the shop and reward screens, built as Unity would load them.
/// </summary>
static class IapScene
{
    /// <summary>
    /// Creates a RectTransform object and parents it with worldPositionStays false, so it keeps its
    /// local layout, then adds T. The new child's active state follows the parent's, so a child
    /// added to an inactive object stays dormant until that parent is activated.
    /// </summary>
    public static T Add<T>(string name, Component parent) where T : Component
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent.transform, false);
        return go.AddComponent<T>();
    }

    /// <summary>
    /// The object is deactivated before T is added, so in Unity T's Awake and OnEnable wait until
    /// the caller activates it after setting fields.
    /// </summary>
    public static T Inactive<T>(string name) where T : Component
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.SetActive(false);
        return go.AddComponent<T>();
    }

    /// <summary>
    /// Labels are direct children named for their role, so Text(root, name) and transform.Find can
    /// look them up by that name.
    /// </summary>
    public static Text Label(Component parent, string name)
    {
        return Add<Text>(name, parent);
    }

    /// <summary>An object built inactive becomes a prefab asset, instantiated active.</summary>
    public static T Prefab<T>(T component) where T : Component
    {
        // Registering under "Prefabs/" plus the object's name lets a Resources lookup by that path
        // find it, and activating it makes copies start active.
        Resources.Register("Prefabs/" + component.name, component.gameObject);
        component.gameObject.SetActive(true);
        return component;
    }

    public static RectTransform Menu(string id)
    {
        // The menu root starts inactive and is registered with MenuManager.Instance under its id.
        RectTransform rect = Inactive<RectTransform>(id);
        MenuManager.Instance.RegisterMenu(id, rect);
        return rect;
    }

    /// <summary>The message box menu; Text(box, "Title"/"Message") read it.</summary>
    public static RectTransform MessageBox()
    {
        // The children are named Title, Message and Okay; the tests read Title and Message after a
        // purchase attempt.
        RectTransform box = Menu(MenuManager.MessageBoxMenu);
        Label(box, "Title");
        Label(box, "Message");
        Add<UIButton>("Okay", box);
        return box;
    }

    public static string Text(Component root, string name)
    {
        // Find looks only at direct children by name, so a wrong name makes the chained
        // GetComponent call throw.
        return root.transform.Find(name).GetComponent<Text>().text;
    }

    public static void Click(Component button)
    {
        // Sends a pointer click to the object's UIButton with an event built from a null
        // EventSystem; the object must carry a UIButton.
        button.GetComponent<UIButton>().OnPointerClick(new PointerEventData(null));
    }

    /// <summary>A product placed under the IAPManager.</summary>
    public static T Product<T>(string id, float price, string title) where T : DefaultProduct
    {
        // Products are children of IAPManager.Instance and are named after their id. The
        // description is derived from the title, so the title "Gold" gives "Gold pack", which the
        // first test checks.
        T product = Add<T>(id, IAPManager.Instance);
        product.ID = id;
        product.Price = price;
        product.Titel = title;
        product.Description = title + " pack";
        return product;
    }

    /// <summary>A buy button as a shop page holds it, woken with its product id set.</summary>
    public static T Button<T>(string productId, Action<T> setup = null) where T : IAPButtonDefault
    {
        // UIButton goes on first and T after it while the object is inactive, so T sees ProductId,
        // the labels and the setup callback's fields only when it is activated below. The ship and
        // offer tests pass an empty id and rely on GarageMenu or the special offers instead.
        T button = Inactive<UIButton>("Buy " + productId).gameObject.AddComponent<T>();
        button.ProductId = productId;
        button.PriceText = Label(button, "Price");
        button.TitleText = Label(button, "Title");
        button.DescriptionText = Label(button, "Description");
        if (setup != null)
            setup(button);
        button.gameObject.SetActive(true);
        return button;
    }

    /// <summary>
    /// The garage under the key "Shop" with the locked Database ship "T1" sold as "ship_t1", then
    /// the other ships named, each sold as "ship_" and its lower-case name.
    /// </summary>
    public static GarageMenu Garage(params string[] moreShips)
    {
        // "T1" always comes first, so Garage("T2") makes T1 then T2, sold as "ship_t1" and
        // "ship_t2".
        foreach (string id in new[] { "T1" }.Concat(moreShips))
        {
            PlayerShipData data = ScriptableObject.CreateInstance<PlayerShipData>();
            data.IAPId = "ship_" + id.ToLowerInvariant();
            // With this 1.5 multiplier, the ship button test expects the reward label "+50%
            // REWARDS".
            data.RewardMultiplier = 1.5f;
            ShipObject ship = Inactive<ShipObject>("Model " + id);
            ship.ShipData = data;
            ShipInfo info = ship.gameObject.AddComponent<ShipInfo>();
            info.MeshRenderer = ship.gameObject.AddComponent<MeshRenderer>();
            // The ship becomes the prefab "Prefabs/Model T1" and is listed in
            // Database.Instance.Tanks under its plain id.
            Prefab(ship);
            Database.Instance.Tanks.Add(new Database.Tank { ID = id, Prefab = ship.gameObject });
        }

        GaragePlayer player = Prefab(Inactive<GaragePlayer>("GaragePlayer"));
        GarageMenu garage = Inactive<GarageMenu>("Garage");
        // The garage is configured while inactive and activated only after Key and ItemPrefab are
        // set; the frame run after that comes before the tests read CurrentItem.
        garage.Key = "Shop";
        garage.ItemPrefab = player;
        garage.gameObject.SetActive(true);
        EngineLoop.Frame();
        return garage;
    }

    public static bool SavedUnlocked()
    {
        // Reads ship T1's stats as saved XML from SecurePlayerPrefs, so the result reflects stored
        // data rather than the live garage object.
        return SerializeToString.XmlDeserializeFromString<ShipStats>(SecurePlayerPrefs.GetString("T1_Stats", string.Empty)).Unlocked;
    }
}

public class PurchaseTests : GameTest
{
    [Fact]
    public void BuyButtonShowsTheProductAndOnlyAPaidPurchaseGrantsItOnceAndTurnsAdsOff()
    {
        Boot();
        RectTransform box = IapScene.MessageBox();
        HardCurrencyProduct gold = IapScene.Product<HardCurrencyProduct>("gold_100", 0.99f, "Gold");
        gold.Amount = 100;
        IAPButtonDefault button = IapScene.Button<IAPButtonDefault>("gold_100");
        // One frame runs before the labels are read.
        EngineLoop.Frame();
        Assert.Equal("$0.99", button.PriceText.text);
        Assert.Equal("Gold", button.TitleText.text);
        Assert.Equal("Gold pack", button.DescriptionText.text);

        // Without a paid mark, the click shows the error box with BillingService.UnpaidReason,
        // leaves currency at 0, and leaves the product unbought and ads unchanged.
        IapScene.Click(button);
        Assert.Equal("IAP Error", IapScene.Text(box, "Title"));
        Assert.Equal(BillingService.UnpaidReason, IapScene.Text(box, "Message"));
        Assert.Equal(0, Account.Instance.HardCurrency);
        Assert.False(gold.IsPurchased);
        Assert.False(AdsHandler.Instance.NoAds);

        // After the mark, the same click credits 100 gold, titles the box with the product title,
        // hides the button and turns ads off.
        BillingService.MarkNextPurchasePaid("gold_100");
        IapScene.Click(button);
        Assert.Equal(100, Account.Instance.HardCurrency);
        Assert.True(gold.IsPurchased);
        Assert.Equal("Gold", IapScene.Text(box, "Title"));
        Assert.Equal("Successfully purchased product", IapScene.Text(box, "Message"));
        Assert.False(button.gameObject.activeSelf);
        Assert.False(Account.Instance.CanShowAd);
        Assert.True(AdsHandler.Instance.NoAds);
        int failed = 0;
        // The counter shows that, with ads off, LoadAd returns AdType.None and calls handleFailed
        // exactly once.
        AdsHandler.Instance.handleFailed = () => failed++;
        Assert.Equal(AdType.None, AdsHandler.Instance.LoadAd());
        Assert.Equal(1, failed);
    }

    [Fact]
    public void CurrencyAndStarterPacksAreCreditedAndSaved()
    {
        Boot();
        SoftCurrencyProduct cash = IapScene.Product<SoftCurrencyProduct>("cash_1000", 1.99f, "Cash");
        cash.Amount = 1000;
        StarterPackProduct pack = IapScene.Product<StarterPackProduct>("starter", 4.99f, "Starter");
        pack.HardCurrency = 10;
        pack.SoftCurrency = 500;
        pack.SpecialPowerItems = new[] { new SpecialPowerItem { SpecialType = SpecialType.Airstrike, Amount = 2 } };
        // The airstrike count is read before buying, so the later check is relative to whatever
        // amount Boot starts with.
        int airstrikes = Account.Instance.SpecialPowerAmounts[SpecialType.Airstrike];
        int purchased = 0;
        // The listener counts OnPurchase events; one event per paid purchase gives 2.
        IAPManager.Instance.OnPurchase.AddListener(p => purchased++);

        BillingService.MarkNextPurchasePaid("cash_1000");
        IAPManager.Instance.BuyProduct(IAPManager.Instance.GetProduct("cash_1000"));
        BillingService.MarkNextPurchasePaid("starter");
        IAPManager.Instance.BuyProduct(IAPManager.Instance.GetProduct("starter"));
        Assert.Equal(2, purchased);
        // The currency label is built inactive and then activated, so it shows the current hard
        // currency, 10 from the starter pack, as soon as it wakes.
        CurrencyUI gold = IapScene.Inactive<CurrencyUI>("Gold");
        gold.Currency = CurrencyType.HardCurrency;
        gold.CurrencyText = IapScene.Label(gold, "Amount");
        gold.gameObject.SetActive(true);
        Assert.Equal("10", gold.CurrencyText.text);
        // After the restart, balances come back from saved data: soft 1000 from cash plus 500 from
        // the pack gives 1500, hard stays 10, and airstrikes rise by 2.
        EngineLoop.Reset();
        Boot();

        Assert.Equal(10, Account.Instance.HardCurrency);
        Assert.Equal(1500, Account.Instance.SoftCurrency);
        Assert.Equal(airstrikes + 2, Account.Instance.SpecialPowerAmounts[SpecialType.Airstrike]);
    }

    [Fact]
    public void ShipButtonsFollowTheGarageShipAndBuyingItUnlocksIt()
    {
        Boot();
        GarageMenu garage = IapScene.Garage();
        // ShipName "T1" ties the product to garage ship T1, whose IAPId is also "ship_t1".
        IapScene.Product<ShipProduct>("ship_t1", 2.99f, "Tiger").ShipName = "T1";
        // Both buttons have an empty product id yet show Tiger at $2.99, so they take their
        // product from the garage's current ship.
        IAPShopButton shop = IapScene.Button<IAPShopButton>("", b => b.GarageMenu = garage);
        IAPSpecialButton special = IapScene.Button<IAPSpecialButton>("", b =>
        {
            b.GarageMenu = garage;
            b.DiscountText = IapScene.Label(b, "Discount");
            b.RewardModifier = IapScene.Label(b, "Reward");
            b.RewardModifierObject = b.RewardModifier.gameObject;
        });
        Assert.Equal("Tiger", shop.TitleText.text);
        Assert.Equal("$2.99", special.PriceText.text);
        Assert.Equal("50%", special.DiscountText.text);
        Assert.Equal("+50% REWARDS", special.RewardModifier.text);
        Assert.False(garage.CurrentItem.ShipStats.Unlocked);

        BillingService.MarkNextPurchasePaid("ship_t1");
        // Buying through the shop button unlocks the live ship, writes the unlock to saved stats
        // and hides both ship buttons.
        IapScene.Click(shop);

        Assert.True(garage.CurrentItem.ShipStats.Unlocked);
        Assert.True(IapScene.SavedUnlocked());
        Assert.False(shop.gameObject.activeSelf);
        Assert.False(special.gameObject.activeSelf);
    }

    [Fact]
    public void ShipButtonsHiddenForABoughtShipShowAgainForAnUnboughtOne()
    {
        Boot();
        GarageMenu garage = IapScene.Garage("T2");
        IapScene.Product<ShipProduct>("ship_t1", 2.99f, "Tiger").ShipName = "T1";
        IapScene.Product<ShipProduct>("ship_t2", 3.99f, "Panther").ShipName = "T2";
        BillingService.MarkNextPurchasePaid("ship_t1");
        // T1 is bought before the buttons exist, so they start hidden because the current ship is
        // already owned.
        IAPManager.Instance.BuyProduct(IAPManager.Instance.GetProduct("ship_t1"));
        IAPShopButton shop = IapScene.Button<IAPShopButton>("", b => b.GarageMenu = garage);
        IAPSpecialButton special = IapScene.Button<IAPSpecialButton>("", b =>
        {
            b.GarageMenu = garage;
            b.RewardModifier = IapScene.Label(b, "Reward");
            b.RewardModifierObject = b.RewardModifier.gameObject;
        });
        Assert.False(shop.gameObject.activeSelf);
        Assert.False(special.gameObject.activeSelf);

        // Moving to unbought T2 shows both buttons again with Panther's title and price.
        garage.Next();
        Assert.True(shop.gameObject.activeSelf);
        Assert.True(special.gameObject.activeSelf);
        Assert.Equal("Panther", shop.TitleText.text);
        Assert.Equal("$3.99", special.PriceText.text);
    }

    [Fact]
    public void ShopPagesListTheShownProductsOfTheirTypesByPriceAndRestoreHidesOffIOS()
    {
        Boot();
        IapScene.Product<HardCurrencyProduct>("gold_s", 0.99f, "Few gold");
        IapScene.Product<SoftCurrencyProduct>("cash", 1.99f, "Cash");
        IapScene.Product<HardCurrencyProduct>("gold_l", 9.99f, "Much gold");
        // ShowUI false keeps this cheapest gold product off every page, and the plain IAPProduct
        // "plain" below is missing from every page too.
        IapScene.Product<HardCurrencyProduct>("gold_hidden", 0.5f, "Hidden").ShowUI = false;
        IapScene.Add<IAPProduct>("plain", IAPManager.Instance).ID = "plain";
        IAPButtonDefault prefab = IapScene.Inactive<UIButton>("IAPButton").gameObject.AddComponent<IAPButtonDefault>();
        prefab.TitleText = IapScene.Label(prefab, "Title");
        IapScene.Prefab(prefab);
        IAPLoadUIPrefabs gold = IapScene.Inactive<IAPLoadUIPrefabs>("GoldPage");
        // Types holds type full names, so this page lists only HardCurrencyProduct entries.
        gold.Types = new[] { typeof(HardCurrencyProduct).FullName };
        gold.OrderBy = IAPLoadUIPrefabs.OrderByType.Descend;
        gold.Prefab = prefab.gameObject;
        IAPLoadUIPrefabs all = IapScene.Inactive<IAPLoadUIPrefabs>("AllPage");
        all.Prefab = prefab.gameObject;
        IAPLoadUIPrefabs byName = IapScene.Inactive<IAPLoadUIPrefabs>("ByNamePage");
        byName.OrderProperty = IAPLoadUIPrefabs.OrderPropertyType.Name;
        byName.Prefab = prefab.gameObject;
        IAPButtonRestorePurchases restore = IapScene.Inactive<UIButton>("Restore").gameObject.AddComponent<IAPButtonRestorePurchases>();
        gold.gameObject.SetActive(true);
        all.gameObject.SetActive(true);
        byName.gameObject.SetActive(true);
        restore.gameObject.SetActive(true);
        // One frame lets the pages fill and the restore button decide whether it stays visible.
        EngineLoop.Frame();

        // Descending price puts 9.99 before 0.99. The unfiltered page orders by ascending price
        // (0.99, 1.99, 9.99), and the name page orders by id (cash, gold_l, gold_s).
        Assert.Equal(new[] { "gold_l", "gold_s" }, Names(gold.transform));
        // Page items are copies of the registered prefab, named by product id, with the title
        // filled in from the product.
        Assert.Equal("Much gold", gold.transform.GetChild(0).GetComponent<IAPButtonDefault>().TitleText.text);
        Assert.Equal(new[] { "gold_s", "cash", "gold_l" }, Names(all.transform));
        Assert.Equal(new[] { "cash", "gold_l", "gold_s" }, Names(byName.transform));
        Assert.False(restore.gameObject.activeSelf);
    }

    /// <summary>
    /// Returns the children's names in sibling order, so order assertions check layout order.
    /// </summary>
    static string[] Names(Transform parent)
    {
        string[] names = new string[parent.childCount];
        for (int i = 0; i < names.Length; i++)
            names[i] = parent.GetChild(i).name;
        return names;
    }

    static DailyOffer Offer(string id, params DailyOfferInfo[] days)
    {
        // Every offer falls back to "fallback" and is added to IAPManager.Instance.SpecialOffers,
        // so the manager sees it when offers are gathered.
        DailyOffer offer = ScriptableObject.CreateInstance<DailyOffer>();
        offer.ID = id;
        offer.DefaultProduct = "fallback";
        offer.Offers.AddRange(days);
        IAPManager.Instance.SpecialOffers.Add(offer);
        return offer;
    }

    /// <summary>
    /// Week is a weekday relative to the current clock, so -1 means yesterday and 1 tomorrow. With
    /// 2 hours, the timer starts at "01:59:" in the daily offer test. NextOfferDelay uses the same
    /// field slot with 1, so the delay is one hour.
    /// </summary>
    static DailyOfferInfo Day(int daysFromToday, int countDownHours, ProductOrder order, params string[] ids)
    {
        return new DailyOfferInfo
        {
            Week = DateTime.Now.AddDays(daysFromToday).DayOfWeek,
            CustomTime = true,
            CountDownTime = new TimeInfo(0, countDownHours, 0, 0),
            NextOfferDelay = new TimeInfo(0, 1, 0, 0),
            ProductOrder = order,
            ProductIds = new List<string>(ids)
        };
    }

    static IAPButtonRandomSpecialOffer OfferButton()
    {
        // The "Offer" child is the object whose active state shows whether a special offer is
        // running.
        return IapScene.Button<IAPButtonRandomSpecialOffer>("", b =>
        {
            b.TimerText = IapScene.Label(b, "Timer");
            b.DiscountText = IapScene.Label(b, "Discount");
            b.SpecialOfferGameObject = IapScene.Add<RectTransform>("Offer", b).gameObject;
        });
    }

    static void Products()
    {
        // "fallback" is the offers' default, "bought" gets purchased so offers must skip it, and
        // "yesterday" sits on an entry from another day.
        IapScene.Product<HardCurrencyProduct>("fallback", 0.99f, "Fallback");
        IapScene.Product<HardCurrencyProduct>("bought", 0.99f, "Bought");
        IapScene.Product<ShipProduct>("ship", 2.99f, "Ship deal");
        IapScene.Product<HardCurrencyProduct>("yesterday", 0.99f, "Old deal");
    }

    [Fact]
    public void DailyOfferShowsTodaysUnboughtProductCountingDownAndResumesAfterARestart()
    {
        Boot();
        Products();
        BillingService.MarkNextPurchasePaid("bought");
        IAPManager.Instance.BuyProduct(IAPManager.Instance.GetProduct("bought"));
        // Today's entry picks at random between "bought" and "ship", but "bought" is owned, so
        // "ship" is the only possible choice; yesterday's entry is ignored.
        DailyOffer offer = Offer("daily", Day(-1, 2, ProductOrder.InOrder, "yesterday"), Day(0, 2, ProductOrder.Random, "bought", "ship"));
        IAPButtonRandomSpecialOffer button = OfferButton();
        EngineLoop.Frame();

        Assert.True(offer.IsSpecialOffer);
        Assert.Equal("Ship deal", button.TitleText.text);
        Assert.Equal("50%", button.DiscountText.text);
        Assert.True(button.SpecialOfferGameObject.activeSelf);
        Assert.StartsWith("01:59:", button.TimerText.text);
        // The end time is kept so that after the restart the offer can be shown to resume with the
        // same deadline.
        DateTime end = offer.GetEndTime();

        EngineLoop.Reset();
        Boot();
        Products();
        // The rebuilt offer uses InOrder instead of Random, yet still shows the ship and the same
        // end time, so the state came from saved data.
        offer = Offer("daily", Day(-1, 2, ProductOrder.InOrder, "yesterday"), Day(0, 2, ProductOrder.InOrder, "bought", "ship"));
        button = OfferButton();
        Assert.Equal("Ship deal", button.TitleText.text);
        Assert.Equal(end, offer.GetEndTime());
    }

    [Fact]
    public void AnOfferThatRunsOutHidesUntilItsDelayAndADayWithoutOffersShowsTheDefault()
    {
        Boot();
        Products();
        // A zero-hour countdown ends on the first frame, which hides the offer object.
        DailyOffer offer = Offer("daily", Day(0, 0, ProductOrder.InOrder, "ship"));
        IAPButtonRandomSpecialOffer button = OfferButton();
        Assert.True(button.SpecialOfferGameObject.activeSelf);
        EngineLoop.Frame();

        Assert.False(offer.IsSpecialOffer);
        Assert.Equal(TimeSpan.Zero, offer.GetCountDownTime());
        Assert.False(button.SpecialOfferGameObject.activeSelf);
        // With only an entry for tomorrow, the offer is not running, and GetProduct returns the
        // default "fallback".
        DailyOffer tomorrow = Offer("weekly", Day(1, 2, ProductOrder.InOrder, "ship"));
        IAPManager.Instance.GetSpecialOffers();
        Assert.False(tomorrow.IsSpecialOffer);
        Assert.Equal("fallback", tomorrow.GetProduct().ID);
    }

    [Fact]
    public void AnOfferAskedForItsProductEarlyStillRunsAndOneRunsUntilItsEndDay()
    {
        Boot();
        Products();
        DailyOffer early = Offer("early", Day(0, 2, ProductOrder.InOrder, "ship"));
        // Asking for the product before GetSpecialOffers, with IAPInfo copied from the manager,
        // must not stop the offer from running.
        IAPManager.Instance.GetAllProducts();
        early.IAPInfo = IAPManager.Instance.IAPInfo;
        Assert.Equal("ship", early.GetProduct().ID);
        // "gone" matches no product, and EndDay 3 keeps the entry running, so "ship" is offered.
        DailyOfferInfo running = Day(0, 2, ProductOrder.InOrder, "gone", "ship");
        running.EndDay = 3;
        DailyOfferInfo ended = Day(0, 2, ProductOrder.InOrder, "ship");
        // EndDay 0 ends the offer, while EndDay 1 counted from activation keeps it running.
        ended.EndDay = 0;
        DailyOfferInfo fromActivation = Day(0, 2, ProductOrder.InOrder, "ship");
        fromActivation.EndDay = 1;
        fromActivation.CountDaysAfterActivate = true;
        DailyOffer[] offers = { Offer("running", running), Offer("ended", ended), Offer("activation", fromActivation) };
        IAPManager.Instance.GetSpecialOffers();

        Assert.True(early.IsSpecialOffer);
        Assert.Equal(new[] { true, false, true }, offers.Select(o => o.IsSpecialOffer));
    }

    [Fact]
    public void DataSavedOnADayWithoutOffersServesTheNextLaunchEvenWithAnEntryAdded()
    {
        Boot();
        Products();
        DailyOffer offer = Offer("daily", Day(1, 2, ProductOrder.InOrder, "ship"));
        IAPManager.Instance.GetSpecialOffers();
        // The first launch has no entry for today, so it saves only a not-running state.
        Assert.False(offer.IsSpecialOffer);

        // The next launch falls on the entry's day; the game now lists a second entry.
        EngineLoop.Reset();
        Boot();
        Products();
        // The saved state from that launch must not block today's entry, even though a second
        // entry was added.
        offer = Offer("daily", Day(0, 2, ProductOrder.InOrder, "ship"), Day(1, 2, ProductOrder.InOrder, "yesterday"));
        IAPButtonRandomSpecialOffer button = OfferButton();
        Assert.True(offer.IsSpecialOffer);
        Assert.Equal("Ship deal", button.TitleText.text);
    }
}
