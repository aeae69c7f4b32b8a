/*
 * Keeps the player's persistent profile as one singleton: two currencies, control settings, the
 * selected ship, faction, commander and flag, unlocked commanders and per-type special power
 * counts. Values live in fields and are written through PlayerPrefs or SecurePlayerPrefs, either
 * at once by property setters or together by Save, which ends with ZPlayerPrefs.Save(). Load reads
 * them back and runs from Awake or from the first control getter, whichever comes first. Most
 * setters call AccountChanged, which fires OnChanged. EventManager events drive pickups, special
 * power use and control setup, and PurchaseItem spends currency or opens the shop or a message box
 * when funds are short.
 */
using UnityEngine;
using System.Collections.Generic;

using WelbeVel.Serialize;
using WelbeVel.UI;

public class Account : WelbeVel.Singleton<Account>
{
    [Header("Menus")]

    [WelbeVel.UI.MenuName]
    public string ShopMenu;

    /// <summary>
    /// Set true at the start of Load; the control getters call Load while it is false, so reading a
    /// control setting before Awake still returns stored values rather than field defaults.
    /// </summary>
    protected bool _loaded = false;

    [SerializeField]
    protected int _hardCurrency;

    [SerializeField]
    protected int _softCurrency;

    public int HardCurrency
    {
        get
        {
            return _hardCurrency;
        }
        set
        {
            _hardCurrency = value;
            // The value is stored at once; the ZPlayerPrefs.Save() call comes only in Save.
            SecurePlayerPrefs.SetInt("HardCurrency", _hardCurrency);
            AccountChanged();
        }
    }

    public int SoftCurrency
    {
        get
        {
            return _softCurrency;
        }
        set
        {
            _softCurrency = value;
            SecurePlayerPrefs.SetInt("SoftCurrency", _softCurrency);
            AccountChanged();
        }
    }

    public bool CanShowAd
    {
        get
        {
            // Read from prefs on every access rather than cached; an unset key defaults to 1, so
            // ads are allowed until this is set to false.
            return SecurePlayerPrefs.GetInt("CanShowAd", 1) == 1;
        }
        set
        {
            SecurePlayerPrefs.SetInt("CanShowAd", value ? 1 : 0);
        }
    }

    public const int MaxUpgradeLevel = 5;

    /// <summary>
    /// Invoked by AccountChanged with no arguments, so listeners must read the new values back from
    /// the properties.
    /// </summary>
    public System.Action OnChanged;

    [SerializeField]
    protected ControlType _rotateControls = ControlType.Touch;

    // 0 - 1.0f
    [SerializeField]
    protected float _rotateSensitivity = .5f;

    [SerializeField]
    protected ThrottleType _movementControls = ThrottleType.Joystick;

    public ControlType RotateControls
    {
        get
        {
            // Lazy load so a reader running before this object's Awake still gets stored settings.
            if (!_loaded)
                Load();

            return _rotateControls;
        }
        set
        {
            // Control setters use plain PlayerPrefs, unlike the currencies; Load calls these
            // setters, so loading also rewrites each key and raises OnChanged once per setting.
            PlayerPrefs.SetInt("RotateControls", (int)value);
            _rotateControls = value;
            AccountChanged();
        }
    }

    public float RotateSensitivity
    {
        get
        {
            if (!_loaded)
                Load();


            return _rotateSensitivity;
        }
        set
        {
            _rotateSensitivity = value;
            Debug.Log("Sensitivity saved: " + _rotateSensitivity);
            PlayerPrefs.SetFloat("RotateSensitivity", _rotateSensitivity);
            AccountChanged();
        }
    }

    public ThrottleType MovementControls
    {
        get
        {
            if (!_loaded)
                Load();

            return _movementControls;
        }
        set
        {
            PlayerPrefs.SetInt("MovementControls", (int)value);
            _movementControls = value;
            AccountChanged();
        }
    }

    protected int _currentShipIndex = 0;
    protected int _currentFactionIndex = 0;
    protected int _currentCommandorIndex = 0;
    protected string _currentFlag;

    /// <summary>
    /// Index in the List of Ships in Account Database
    /// </summary>
    public int CurrentShipIndex
    {
        get { return _currentShipIndex; }
        set
        {
            // Kept in memory only and raises OnChanged; it reaches storage through SaveShipIndex
            // or Save.
            _currentShipIndex = value;
            AccountChanged();
        }
    }
    public int CurrentFactionIndex
    {
        get { return _currentFactionIndex; }
        set
        {
            _currentFactionIndex = value;
            // Stored to plain PlayerPrefs at once and raises no OnChanged; Save does not write
            // this key, while Load reads it.
            PlayerPrefs.SetInt("CurrentFactionIndex", _currentFactionIndex);
        }
    }
    public int CurrentCommandorIndex
    {
        get { return _currentCommandorIndex; }
        set
        {
            // Assigning the index already held does nothing: no write and no OnChanged.
            if (_currentCommandorIndex != value)
            {
                _currentCommandorIndex = value;
                SecurePlayerPrefs.SetInt("CurrentCommandorIndex", _currentCommandorIndex);
                AccountChanged();
            }
        }
    }
    public string CurrentFlag
    {
        get { return _currentFlag; }
        set
        {
            // Memory only and no OnChanged; Save writes it under "CurrentFlag" and Load defaults
            // it to "Default".
            if (_currentFlag != value)
            {
                _currentFlag = value;
            }
        }
    }

    /// <summary>
    /// Indices of unlocked commanders, kept free of duplicates by UnlockCommandor and stored by
    /// Save as an XML string.
    /// </summary>
    protected List<int> _unlockedCommandors = new List<int>();

    /// <summary>
    /// Filled by Load with one entry per SpecialType; the indexer reads elsewhere throw
    /// KeyNotFoundException for a type with no entry, so they depend on Load having run.
    /// </summary>
    public Dictionary<SpecialType, int> SpecialPowerAmounts = new Dictionary<SpecialType, int>();

    /// <summary>
    /// When true, Save returns at once; Awake resets it to false.
    /// </summary>
    public bool IgnoreSave
    {
        get;
        set;
    }

    public bool ContainsCommandor(int index)
    {
        return _unlockedCommandors.Contains(index);
    }

    protected override void Awake()
    {
        base.Awake();

        IgnoreSave = false;

        if (!_loaded)
            Load();
    }

    void OnEnable()
    {
        // Unsubscribing in OnDisable with new delegate instances works because delegate equality
        // compares target and method.
        EventManager.OnMovementControlSetup += new EventManager.GenericDelegate<System.Action<int>>(EventManager_OnRequestMovementControls);
        EventManager.OnMovementSetupChanged += new EventManager.GenericDelegate<int>(EventManager_OnMovementControlsChanged);

        EventManager.OnRequestRotateControlSetup += new EventManager.GenericDelegate<System.Action<int>>(EventManager_OnRequestRotateControlSetup);
        EventManager.OnRotateControlSetupChanged += new EventManager.GenericDelegate<int>(EventManager_OnRotateControlSetupChanged);

        EventManager.OnPickup += new EventManager.GenericDoubleDelegate<PickupType, float>(EventManager_OnPickup);
        EventManager.OnSpecialClick += new EventManager.GenericDoubleDelegate<SpecialType, int>(EventManager_OnSpecialClicked);
        EventManager.OnRequestSpecialAmount += new EventManager.GenericDelegate<System.Action<SpecialType, int>>(EventManager_OnRequestSpecialAmount);
    }

    void OnDisable()
    {
        EventManager.OnMovementControlSetup -= new EventManager.GenericDelegate<System.Action<int>>(EventManager_OnRequestMovementControls);
        EventManager.OnMovementSetupChanged -= new EventManager.GenericDelegate<int>(EventManager_OnMovementControlsChanged);

        EventManager.OnRequestRotateControlSetup -= new EventManager.GenericDelegate<System.Action<int>>(EventManager_OnRequestRotateControlSetup);
        EventManager.OnRotateControlSetupChanged -= new EventManager.GenericDelegate<int>(EventManager_OnRotateControlSetupChanged);

        EventManager.OnPickup -= new EventManager.GenericDoubleDelegate<PickupType, float>(EventManager_OnPickup);
        EventManager.OnSpecialClick -= new EventManager.GenericDoubleDelegate<SpecialType, int>(EventManager_OnSpecialClicked);
        EventManager.OnRequestSpecialAmount -= new EventManager.GenericDelegate<System.Action<SpecialType, int>>(EventManager_OnRequestSpecialAmount);
    }

    /// <summary>
    /// Returns true and deducts when the chosen balance covers value, otherwise shows UI and
    /// returns false. Example: HardCurrency 10 and value 15 gives 10 - 15 = -5 &lt; 0, so the shop
    /// opens and nothing is deducted; with value 4 HardCurrency becomes 6 through the setter, which
    /// stores it and raises OnChanged.
    /// </summary>
    public virtual bool PurchaseItem(int value, CurrencyType currencyType)
    {
        int amount = currencyType == CurrencyType.HardCurrency ? WelbeVel.Singleton<Account>.Instance.HardCurrency : WelbeVel.Singleton<Account>.Instance.SoftCurrency;
        if (amount - value < 0)
        {
            if (currencyType == CurrencyType.HardCurrency)
            {
                MenuInfo info = MenuManager.Instance.OpenMenu(ShopMenu, false, true);
                if (info.MenuRect != null)
                {
                    UISwitchMenu switchMenu = info.MenuRect.GetComponent<UISwitchMenu>();
                    // Short hard currency shows selection 0 of the shop's UISwitchMenu.
                    switchMenu.SetSelection(0);
                }
            }
            else
            {
                string message = "You don't have enough Cash for this purchase.";
                string title = "Insufficient Funds";
                WelbeVel.UI.MenuManager.Instance.MessageBox(message, title, MessageType.Okay, null, null);
            }

            return false;
        }

        if (currencyType == CurrencyType.HardCurrency)
        {
            HardCurrency = Mathf.Max(WelbeVel.Singleton<Account>.Instance.HardCurrency - value, 0);
        }
        else
        {
            SoftCurrency = Mathf.Max(WelbeVel.Singleton<Account>.Instance.SoftCurrency - value, 0);
        }

        return true;

    }

    /// <summary>
    /// An index already present adds nothing, yet OnChanged still fires and the whole account is
    /// saved.
    /// </summary>
    public void UnlockCommandor(int index)
    {
        if (!_unlockedCommandors.Contains(index))
            _unlockedCommandors.Add(index);

        AccountChanged();
        Save();
    }

    private void EventManager_OnPickup(PickupType pickup, float amount)
    {
        switch (pickup)
        {
            case PickupType.Gold:
                // The cast truncates toward zero, so a pickup of 2.9 adds 2; pickup types other
                // than Gold and Cash are ignored. Each add goes through the setter, storing the
                // balance and raising OnChanged.
                HardCurrency += (int)amount;
                break;
            case PickupType.Cash:
                SoftCurrency += (int)amount;
                break;
        }
    }

    private void EventManager_OnRequestSpecialAmount(System.Action<SpecialType, int> item)
    {
        // Calls the callback once per SpecialType with its count. The casts assume the enum's
        // values run from 0 to count - 1, as do the loops in SaveSpecials, Save and Load.
        for (int j = 0; j < System.Enum.GetValues(typeof(SpecialType)).Length; j++)
        {
            item((SpecialType)j, SpecialPowerAmounts[(SpecialType)j]);
        }
    }

    private void EventManager_OnSpecialClicked(SpecialType item, int amount)
    {
        if (item == SpecialType.Flamethrower)
        {
            // A Flamethrower request on the tank whose Database ID equals this literal is passed
            // on without checking or reducing any stock.
            if (Database.Instance.Tanks[CurrentShipIndex].ID == "UK_Crocodile")
            {
                EventManager.SpecialUsed(item, amount);
                return;
            }
        }

        // Stock is reduced and clamped at zero, but SpecialUsed still reports the requested
        // amount: with 2 in stock and amount 3 the stock becomes 0 and 3 is reported. Counts are
        // stored later by SaveSpecials or Save.
        if (amount > 0 && SpecialPowerAmounts[item] > 0)
        {
            SpecialPowerAmounts[item] = Mathf.Max(SpecialPowerAmounts[item] - amount, 0);
            EventManager.SpecialUsed(item, amount);
            AccountChanged();
        }
    }
    #region Control Settings

    private void EventManager_OnRequestMovementControls(System.Action<int> cb)
    {
        cb((int)_movementControls);
    }

    private void EventManager_OnMovementControlsChanged(int item)
    {
        // Sets the field directly, so no OnChanged fires, and Save then writes it with everything
        // else; the rotate handler below goes through the property instead.
        _movementControls = (ThrottleType)item;
        Save();
    }

    private void EventManager_OnRequestRotateControlSetup(System.Action<int> cb)
    {
        // Goes through the property, which loads first if needed; the movement request handler
        // above reads the field directly.
        cb((int)RotateControls);
    }

    private void EventManager_OnRotateControlSetupChanged(int item)
    {
        RotateControls = (ControlType)item;
        Save();
    }

    #endregion

    #region Save/Load

    public void SaveSpecials()
    {
        for (int j = 0; j < System.Enum.GetValues(typeof(SpecialType)).Length; j++)
        {
            SecurePlayerPrefs.SetInt(((SpecialType)j).ToString(), SpecialPowerAmounts[(SpecialType)j]);
        }
    }

    /// <summary>
    /// Reads the control values through their getters, which run Load first if nothing has been
    /// loaded. The specials loop needs every SpecialType present in SpecialPowerAmounts.
    /// </summary>
    public void Save()
    {
        if (IgnoreSave)
            return;

        PlayerPrefs.SetInt("RotateControls", (int)RotateControls);
        PlayerPrefs.SetFloat("RotateSensitivity", RotateSensitivity);
        PlayerPrefs.SetInt("MovementControls", (int)MovementControls);

        SecurePlayerPrefs.SetInt("HardCurrency", _hardCurrency);
        SecurePlayerPrefs.SetInt("SoftCurrency", _softCurrency);
        SecurePlayerPrefs.SetInt("CurrentShipIndex", CurrentShipIndex);
        SecurePlayerPrefs.SetInt("CurrentCommandorIndex", _currentCommandorIndex);
        SecurePlayerPrefs.SetString("UnlockedCommandors", SerializeToString.XmlSerializeToString(_unlockedCommandors));
        SecurePlayerPrefs.SetString("CurrentFlag", _currentFlag);

        for (int j = 0; j < System.Enum.GetValues(typeof(SpecialType)).Length; j++)
        {
            SecurePlayerPrefs.SetInt(((SpecialType)j).ToString(), SpecialPowerAmounts[(SpecialType)j]);
        }

        // Called once, after every write above.
        ZPlayerPrefs.Save();
    }

    public void Load()
    {
        // Marked loaded before anything is read, so getters reached during loading, such as
        // through OnChanged listeners fired by the setters below, do not start Load again.
        _loaded = true;

        // Stored defaults: enum value 1 for rotate and movement controls, 0.5 for sensitivity.
        RotateControls = (ControlType)PlayerPrefs.GetInt("RotateControls", 1);
        RotateSensitivity = PlayerPrefs.GetFloat("RotateSensitivity", .5f);
        MovementControls = (ThrottleType)PlayerPrefs.GetInt("MovementControls", 1);

        _hardCurrency = SecurePlayerPrefs.GetInt("HardCurrency", 0);
        _softCurrency = SecurePlayerPrefs.GetInt("SoftCurrency", 0);
        _currentShipIndex = SecurePlayerPrefs.GetInt("CurrentShipIndex", 0);
        _currentCommandorIndex = SecurePlayerPrefs.GetInt("CurrentCommandorIndex", 0);
        // A missing key yields an empty string; a null result from deserialising falls back to an
        // empty list.
        _unlockedCommandors = SerializeToString.XmlDeserializeFromString<List<int>>(SecurePlayerPrefs.GetString("UnlockedCommandors", string.Empty)) ?? new List<int>();
        _currentFactionIndex = PlayerPrefs.GetInt("CurrentFactionIndex", 0);
        _currentFlag = SecurePlayerPrefs.GetString("CurrentFlag", "Default");

        for (int j = 0; j < System.Enum.GetValues(typeof(SpecialType)).Length; j++)
        {
            // Dictionary.Add throws on a key already present, so this works only while
            // SpecialPowerAmounts is empty; _loaded keeps Awake and the getters from running Load
            // a second time.
            SpecialPowerAmounts.Add((SpecialType)j, SecurePlayerPrefs.GetInt(((SpecialType)j).ToString(), 0));
        }

    }

    /// <summary>
    /// Writes only the ship index, which the CurrentShipIndex setter leaves in memory.
    /// </summary>
    public void SaveShipIndex()
    {
        SecurePlayerPrefs.SetInt("CurrentShipIndex", _currentShipIndex);
    }

    #endregion

    public void AccountChanged()
    {
        if (OnChanged != null)
            OnChanged();
    }
}
