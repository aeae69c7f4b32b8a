/*
 * Builds a ship from a Database tank entry. SpawnShip looks up the tank by ID, loads saved stats
 * for player-controlled ships and instantiates the prefab under SpawnParent; InitializeShip then
 * adds one Fireable per gun slot and spawns gun prefabs at each slot location. Subclasses shape
 * the result through virtual hooks for gun prefab, projectile, sounds, gun values, layer and
 * Fireable type, and with the defaults here no guns are spawned. Stats are kept as XML in
 * SecurePlayerPrefs under the ship ID plus "_Stats". SetSpecialGun places extra turrets on the
 * guns that are already built, so it only has an effect after InitializeShip.
 */
using System;
using WelbeVel.Serialize;
using UnityEngine;
using UnityEngine.Purchasing;
using System.Linq;
using WelbeVel;
using System.Collections.Generic;

public class CharacterShip : Ship
{

    [Header("CharacterShip Initialization")]
    public Transform SpawnParent;

    /// <summary>
    /// Set from the prefab's ShipObject in SpawnShip, before Load needs it, and set again by
    /// InitializeShip.
    /// </summary>
    public ShipDataObject Data { get; protected set; }
    public ShipStats ShipStats { get; protected set; }
    public TurretType SpecialGunType { get; protected set; }

    /// <summary>
    /// Last ID given to SetSpecialGun; passing the same ID again returns at once without
    /// rebuilding.
    /// </summary>
    protected string specialGunId;
    /// <summary>
    /// Holds every instance created by SetSpecialGun; all of them are destroyed and the list is
    /// cleared on the next change of ID.
    /// </summary>
    [System.NonSerialized]
    public List<GameObject> SpecialGuns = new List<GameObject>();
    public LayerMask FireLayer;

    /// <summary>
    /// InitializeShip appends one entry for each gun slot of the spawned ship.
    /// </summary>
    protected List<Fireable> _fireables = new List<Fireable>();
    public List<Fireable> Fireables { get { return _fireables; } }
    public ShipInfo ShipInfo { get; protected set; }

    public string ShipID { get; protected set; }
    public virtual bool IsPlayerController { get { return false; } }

    public Action OnShipStatsChanged;
    public Action OnShipSpawned;

    protected SetVehicleStats _setVehicleStats;
    /// <summary>
    /// Cached on first use. If the component is missing, the getter returns null and looks it up
    /// again on each access.
    /// </summary>
    protected SetVehicleStats setVehicleStats
    {
        get
        {
            if (_setVehicleStats == null)
            {
                _setVehicleStats = GetComponent<SetVehicleStats>();
            }
            return _setVehicleStats;
        }
    }

    public ShipObject ShipObject { get; set; }
    public virtual void SpawnShip(string ID)
    {
        // An unknown ID only logs below; ShipID, Data and the spawned model stay as they were.
        Database.Tank tank = Singleton<Database>.Instance.GetTank(ID);

        if (tank != null)
        {
            ShipID = ID;
            ShipObject shipObject = tank.Prefab.GetComponent<ShipObject>();
            if (shipObject != null)
            {
                Data = shipObject.ShipData;
            }
            // Load runs before the model exists because, when no stats are stored, it reads Data
            // to set the unlocked flag.
            if (IsPlayerController)
            {
                Load();
            }

            // InstantiateShip assigns ShipObject, which InitializeShip then reads, so these two
            // calls must stay in this order.
            InstantiateShip(tank.Prefab);
            InitializeShip(this.ShipObject);

            TrackMovement tres = GetComponent<TrackMovement>();
            if(tres != null)
            {
                tres.Initialize();
            }
        }
        else
        {
            Debug.Log("No data object was found with ID: " + ID);
        }

        // Raised even when the tank lookup failed and nothing was spawned.
        if (OnShipSpawned != null)
        {
            OnShipSpawned();
        }
    }

    protected virtual void InitializeShip(ShipObject obj)
    {
        ShipDataObject shipData = obj.ShipData;
        // A prefab without ShipData gets no Fireables at all.
        if (shipData == null)
        {
            return;
        }
        Data = shipData;

        for (int a = 0; a < obj.GunSlots.Count; a++)
        {
            // The component is added and listed first; its slot is set next so the per-slot hooks
            // below receive it.
            Fireable fireable = AddFireableComponent();
            _fireables.Add(fireable);
            fireable.SlotType = obj.GunSlots[a].SlotType;
            fireable.Controllable = obj.GunSlots[a].Controllable;
            fireable.ProjectileType = GetProjectileForSlot(fireable.SlotType);
            fireable.FireLayer = FireLayer;
            fireable.FireClips = SetSoundForSlot(fireable.SlotType);

            float damage;
            float fireRate;
            float range;
            // Subclasses supply these numbers; the defaults here are damage 1, fire rate 1 and
            // range 400.
            GetGunValues(fireable.SlotType, out damage, out fireRate, out range);
            fireable.SetGunValues(damage, fireRate, range, IsPlayerController);

            GameObject gun = GetGunForSlot(fireable.SlotType, fireable.Controllable);
            // Without a prefab, the Fireable is kept with an empty Guns list and OnMyGunUpdated is
            // not called for it.
            if (gun == null)
            {
                continue;
            }

            for (int b = 0; b < obj.GunSlots[a].Locations.Count; b++)
            {
                // A null location falls back to the ship root, so the gun still spawns.
                Transform parent = obj.GunSlots[a].Locations[b] != null ? obj.GunSlots[a].Locations[b] : this.transform;
                GameObject spawn = GameObject.Instantiate(gun, parent) as GameObject;
                spawn.transform.localPosition = Vector3.zero;
                spawn.transform.localEulerAngles = Vector3.zero;
                spawn.transform.localScale = Vector3.one;

                Gun spawnGun = spawn.GetComponent<Gun>();

                // RotationLimit is read with the same index as Locations, so a slot needs at least
                // as many limits as it has locations.
                spawnGun.SetRotationLimit(obj.GunSlots[a].RotationLimit[b]);
                OnGunSpawned(spawnGun);
                fireable.Guns.Add(spawnGun);
            }

            fireable.OnMyGunUpdated();
        }
    }

    protected virtual void OnGunSpawned(Gun gun)
    {

    }			

    /// <summary>
    /// Replaces the guns of one slot with copies of gun. A Fireable and a GunSlot with this
    /// SlotType must already exist, or the lookups throw. Unlike InitializeShip, this sets world
    /// rotation to identity, assigns Gun.Parent, and calls neither OnGunSpawned nor OnMyGunUpdated.
    /// </summary>
    protected void SetGunForSlot(SlotType slot, GameObject gun)
    {
        Fireable fireable = GetComponents<Fireable>().First(x => x.SlotType == slot);
        int index = ShipObject.GunSlots.FindIndex(x => x.SlotType == slot);
        for (int c = 0; c < fireable.Guns.Count; c++)
        {
            Destroy(fireable.Guns[c].gameObject);
        }
        // Destroy only removes the objects at the end of the frame; the list is emptied right away
        // so it holds only the new guns.
        fireable.Guns.Clear();
        for (int b = 0; b < ShipObject.GunSlots[index].Locations.Count; b++)
        {
            Transform parent = ShipObject.GunSlots[index].Locations[b] != null ? ShipObject.GunSlots[index].Locations[b] : this.transform;
            GameObject spawn = GameObject.Instantiate(gun, parent) as GameObject;
            spawn.transform.localPosition = Vector3.zero;
            spawn.transform.rotation = Quaternion.identity;
            spawn.transform.localScale = Vector3.one;

            Gun spawnGun = spawn.GetComponent<Gun>();
            spawnGun.Parent = this.transform;
            spawnGun.SetRotationLimit(ShipObject.GunSlots[index].RotationLimit[b]);
            fireable.Guns.Add(spawnGun);
        }
    }

    protected virtual AudioClip[] SetSoundForSlot(SlotType slot)
    {
        return null;
    }

    protected virtual void InstantiateShip(GameObject ship)
    {
        {
            // Without a SpawnParent the model becomes a child of this object. It is reset to zero
            // local position and rotation and to unit scale.
            Transform t = SpawnParent != null ? SpawnParent : this.transform;
            GameObject obj = GameObject.Instantiate(ship, t) as GameObject;
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localEulerAngles = Vector3.zero;
            obj.transform.localScale = Vector3.one;
            ShipObject = obj.GetComponent<ShipObject>();
            ShipInfo = obj.GetComponent<ShipInfo>();

            SetShipLayer(obj);

        }
    }

    protected virtual void GetGunValues(SlotType slot, out float damage, out float fireRate, out float range)
    {
        damage = 1f;
        fireRate = 1f;
        range = 400f;
    }

    protected virtual GameObject GetGunForSlot(SlotType slot, bool controllable)
    {
        return null;
    }

    protected virtual ProjectileType GetProjectileForSlot(SlotType slot)
    {
        return ProjectileType.None;
    }

    protected virtual void SetShipLayer(GameObject go)
    {
    }

    protected virtual Fireable AddFireableComponent()
    {
        return gameObject.AddComponent<Fireable>();
    }

    #region Save&Load

    public virtual void Save()
    {
        Save(ShipID, null);
    }

    /// <summary>
    /// A null shipStats saves the current ShipStats. Listeners of OnShipStatsChanged are notified
    /// after every save.
    /// </summary>
    public virtual void Save(string Id, ShipStats shipStats = null)
    {
        if (shipStats == null)
        {
            shipStats = this.ShipStats;
        }
        SecurePlayerPrefs.SetString(Id + "_Stats", SerializeToString.XmlSerializeToString(shipStats));
        ShipStatsChanged();
    }

    public virtual void Load()
    {
        Load(ShipID);
    }

    public virtual void Load(string Id)
    {
        // Reads the XML stored under Id plus "_Stats", or an empty string when nothing is stored.
        this.ShipStats = SerializeToString.XmlDeserializeFromString<ShipStats>(SecurePlayerPrefs.GetString(Id + "_Stats", string.Empty));
        // When nothing usable was read, fresh defaults are built. For a PlayerShipData, the ship
        // starts unlocked exactly when Data is not marked Locked.
        if (this.ShipStats == null)
        {
            this.ShipStats = CreateDefaultShipsStats();
            PlayerShipData playerShipdata = Data as PlayerShipData;
            if (playerShipdata != null)
            {
                this.ShipStats.Unlocked = !playerShipdata.Locked;
            }
        }
    }

    public virtual void ShipStatsChanged()
    {
        if (OnShipStatsChanged != null)
        {
            OnShipStatsChanged();
        }
    }

    /// <summary>
    /// Adds one UpgradeSlotInfo per UpgradeSlotType name and casts the loop index to the enum, so
    /// it relies on values running 0, 1, 2 in order. With three names, slots 0, 1 and 2 are added,
    /// each at level 5 when fullyUpgraded and at the default level otherwise.
    /// </summary>
    public static ShipStats CreateDefaultShipsStats(bool fullyUpgraded = false)
    {
        ShipStats shipStats = new ShipStats();

        string[] names = Enum.GetNames(typeof(UpgradeSlotType));
        for (int i = 0; i < names.Length; i++)
        {
            UpgradeSlotInfo info = new UpgradeSlotInfo();
            info.SlotType = (UpgradeSlotType)i;
            if (fullyUpgraded)
            {
                info.Level = 5;
            }
            shipStats.Upgrades.Add(info);
        }

        return shipStats;
    }

    public virtual void SetSkin(string Id)
    {
        // Needs SpawnParent to be set. Every VariableMaterials in the spawned model gets the skin
        // for the current Data.
        VariableMaterials[] mVars = SpawnParent.GetComponentsInChildren<VariableMaterials>();

        foreach (VariableMaterials mVar in mVars)
        {
            mVar.SetSkin(Data as PlayerShipData, Id);
        }
    }

    public virtual void SetFlag(string Id)
    {
        Flag[] flags = SpawnParent.GetComponentsInChildren<Flag>();

        foreach (Flag flag in flags)
        {
            flag.SetFlag(Id);
        }
    }
    #endregion

    protected FlagSpawner flagSpawner;
    protected virtual void SpawnFlag()
    {
        // Keeps the spawner it finds in flagSpawner; when none is found, nothing is spawned.
        flagSpawner = GetComponentInChildren<FlagSpawner>();
        if(flagSpawner != null)
        {
            flagSpawner.SpawnFlag();
        }
    }

    /// <summary>
    /// Rebuilds the special turrets for a new ID. A null or empty ID just removes them. An ID
    /// missing from the Database also leaves none, but it still updates specialGunId and keeps the
    /// old SpecialGunType. One turret is spawned per SpecialGunSpawnPoint of each gun, so two
    /// Fireables with two guns each and one point per gun give four turrets.
    /// </summary>
    public virtual void SetSpecialGun(string ID)
    {
        if (specialGunId == ID)
        {
            return;
        }
        specialGunId = ID;
        foreach (GameObject go in SpecialGuns)
        {
            if (go != null)
            {
                GameObject.Destroy(go.gameObject);
            }
        }
        SpecialGuns.Clear();
        if(string.IsNullOrEmpty(ID))
        {
            return; 
        }
        SpecialGun sp = Singleton<Database>.Instance.SpecialGuns.Find(a => a.ID == ID);
        if (sp != null)
        {
            SpecialGunType = sp.TurretType;
            // Create SpecialGuns
            GameObject prefab = sp.Prefab.Value;
            ProjectileType type = sp.ProjectileType;
            foreach (Fireable fireable in this.Fireables)
            {
                foreach (Gun gun in fireable.Guns)
                {
                    Gun mGun = gun.GetComponent<Gun>();
                    if (mGun == null) { continue; }
                    foreach (Transform t in mGun.SpecialGunSpawnPoint)
                    {
                        GameObject go = GameObject.Instantiate(prefab, t) as GameObject;
                        go.transform.localPosition = Vector3.zero;
                        go.transform.localRotation = Quaternion.identity;

                        SpecialGuns.Add(go);

                        TurretController specialGun = go.GetComponent<TurretController>();
                        specialGun.ProjectileType = type;
                        specialGun.SpecialGun = sp;
                        specialGun.TurretType = sp.TurretType;
                        ProjectileData pData = Singleton<Database>.Instance.GetProjectile(type).ProjectileData;
                        specialGun.FireClips = pData.FireSounds;
                        float damage = sp.CalculateDamage();
                        float fireRate = sp.CalculateFireRate();
                        // Range is passed as 0, while damage and fire rate come from the
                        // SpecialGun's own calculations.
                        float range = 0f;
                        specialGun.SetGunValues(damage, fireRate, range, IsPlayerController);
                    }
                }
            }
        }
    }
}
