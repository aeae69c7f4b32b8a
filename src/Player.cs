/*
 * Drives the player's vehicle. It reads the chosen commander and vehicle from the Database
 * singleton using the Account's current indices, spawns that vehicle, and turns upgrade levels
 * plus commander bonuses into speed, armour and weapon values through setVehicleStats. Each stat
 * is worked out the same way: the upgrade level over 5 picks a point between the ship data's min
 * and max, the commander bonus is added, and the sum is clamped to 0..1 before setVehicleStats
 * scales it. While enabled it answers EventManager requests for the player transform and
 * special-weapon damage, and it applies speed pickups. The static accessors give other code the
 * player object and its first gun.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using WelbeVel.Utility;

public class Player : PlayerShip
{
    [Header("Sounds")]
    public AudioClip MainFire;
    public AudioClip AutoFire;

    protected CommanderDataObject commanderData;
    public PlayerShipData PlayerShipData { get; protected set; }

    private float lastSpeed;
    private GameObject flag;
    public GameObject currentGun;

    [Header("Player Damage Testing")]
    public float DamageMainGunsA1 = 50f;
    public float DamageMainGunsA2 = 25f;
    public float DamageSideGunsB = 0.1f;
    public float DamageSideGunsC = 0.1f;
    public float DamageSideGunsD = 0.1f;
    public float FireRateMainGunsA1 = 1.1f;
    public float FireRateMainGunsA2 = 0.5f;
    public float FireRateSideGunsB = 400f;
    public float FireRateSideGunsC = 250f;
    public float FireRateSideGunsD = 100f;

    protected override void InitializeShip(ShipObject obj)
    {
        ShipDataObject newKeyword = obj.ShipData;
        // The explicit cast throws if ShipData is some other type. A null ShipData passes through
        // and is only logged after base initialisation. It is assigned before base.InitializeShip
        // so the player data is already in place while the base runs.
        PlayerShipData = (PlayerShipData)newKeyword;

        base.InitializeShip(obj);

        if (PlayerShipData == null) Debug.LogError("Player " + this.ShipID + " ship does not have PlayerShipData:");

        // Every SpecialFireable on this object starts with the current primary damage, so this
        // step needs PlayerShipData and commanderData to be set already.
        var fireable = GetComponents<SpecialFireable>();
        for (int i = 0; i < fireable.Length; i++)
        {
            fireable[i].InitializeSpecial(GetPrimaryDamage());
        }

        // The flag reference is taken after base initialisation, then SpawnFlag refreshes it again
        // and ResetFlag briefly hides it.
        if (flagSpawner != null && flagSpawner.flag != null) flag = flagSpawner.flag.gameObject;

        SpawnFlag();
        ResetFlag();
        SetSpecialGun(ShipStats.SpecialGunId);
    }

    protected override void SpawnFlag()
    {
        base.SpawnFlag();

        if (flagSpawner != null && flagSpawner.flag != null) flag = flagSpawner.flag.gameObject;
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        EventManager.OnPickup += EventManager_OnPickup;
        EventManager.OnRequestPlayer += EventManager_OnRequestPlayer;
        EventManager.OnRequestSpecialDamage += EventManager_OnRequestSpecialDamage;
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        EventManager.OnPickup -= EventManager_OnPickup;
        EventManager.OnRequestPlayer -= EventManager_OnRequestPlayer;
        EventManager.OnRequestSpecialDamage -= EventManager_OnRequestSpecialDamage;
    }

    protected override void Start()
    {
        base.Start();

        SetupPlayerForAI();

        // commanderData is assigned before SetShipStats, which reads it for its commander bonuses,
        // as do GetPrimaryDamage and GetGunValues.
        commanderData = Database.Instance.Commanders[Account.Instance.CurrentCommandorIndex];

        SpawnShip(Database.Instance.Tanks[Account.Instance.CurrentShipIndex].ID);

        SetShipStats();
                

        // Every Player that runs Start overwrites these statics, so the last one wins; both stay
        // null until then.
        playerObject = this.gameObject;

        // The barrel is the first gun of the Fireable on this object, so Start throws if there is
        // no Fireable or it has no guns.
        currentGun = GetComponent<Fireable>().Guns[0].gameObject;
        barrelObject = currentGun;
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();
    }

    public void ResetSpeed()
    {
        currentSpeed = 0;
    }

  

    public void ResetFlag()
    {
        StartCoroutine("FlagReset");
    }

    IEnumerator FlagReset()
    {
        // With no flag the coroutine ends at once; otherwise the flag is hidden for three
        // end-of-frame waits and then shown again.
        if (flag != null)
        {
            flag.SetActive(false);
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            flag.SetActive(true);
        }
    }

    protected float GetCalcUpgrade(UpgradeSlotType slotType)
    {
        // Upgrade level over 5, so level 3 gives 0.6. Mathf.Lerp clamps its t to 0..1, so levels
        // above 5 act like level 5.
        float calcUpgrade = ((float)ShipStats.GetUpgrade(slotType).Level / 5f);
        return calcUpgrade;
    }

    /// <summary>
    /// The primary gun's damage at its upgrade level with the commander's bonus, as GetGunValues works it out.
    /// </summary>
    protected float GetPrimaryDamage()
    {
        // Example: a min of 0.2, a max of 0.8 and upgrade level 5 give 0.8. A commander bonus of
        // 0.1 times a commander stat of 2 adds 0.2, and the sum of 1.0 is clamped to 1 before
        // setVehicleStats scales it.
        return setVehicleStats.GetPrimaryDamage(Mathf.Clamp01(Mathf.Lerp(PlayerShipData.PrimaryGunLvlMin, PlayerShipData.PrimaryGunLvlMax, GetCalcUpgrade(UpgradeSlotType.PrimairyGun)) + (PlayerShipData.CommanderPrimaryDamage * commanderData.PrimaryGun)));
    }

    public void SetShipStats()
    {
        if (ShipStats != null)
        {
            // set movement speed
            float calc = GetCalcUpgrade(UpgradeSlotType.Speed);

            // Speed therefore ends up in 0..1. That same value goes to setVehicleStats and is the
            // Speed that Ship.Navigation multiplies by throttle.
            Speed = Mathf.Clamp01(Mathf.Lerp(PlayerShipData.SpeedLvlMin, PlayerShipData.SpeedLvlMax, calc) + (PlayerShipData.CommanderSpeed * commanderData.Speed));

            setVehicleStats.PassVehicleSpeed(Speed);

            vp_FPController player = GetComponent<vp_FPController>();
            if (player != null)
            {
                // The controller's acceleration follows the speed stat, so Speed 0.8 gives 0.28.
                player.MotorAcceleration = Speed*0.35f;
            }
            // set armour

            PlayerHealth health = GetComponent<PlayerHealth>();
            if (health != null)
            {
                calc = GetCalcUpgrade(UpgradeSlotType.Armor);

                health.StartHealth = setVehicleStats.GetArmor(Mathf.Clamp01(Mathf.Lerp(PlayerShipData.ArmorLvlMin, PlayerShipData.ArmorLvlMax, calc) + (PlayerShipData.CommanderArmor * commanderData.Armor)));
                // ResetHealth is called after StartHealth changes, so any reset it does uses the
                // new armour value.
                health.ResetHealth();
            }
        }            
    }

    float EventManager_OnRequestSpecialDamage(SpecialType item)
    {
        // Torpedoes use the primary damage, missiles and airstrikes a fixed 600, and flamethrowers
        // three times the primary damage. Any other special type gets 0.
        switch (item)
        {
            case SpecialType.Torpedo:
                return GetPrimaryDamage();
            case SpecialType.Missile:
            case SpecialType.Airstrike:
                return 600;
            case SpecialType.Flamethrower:
                return  GetPrimaryDamage()*3;
        }

        return 0;
    }

    public void EventManager_OnPickup(PickupType type, float value)
    {
        switch (type)
        {
            // A speed pickup adds Speed times value on top of the base speed for 10 seconds, so
            // Speed 0.8 and value 0.5 add 0.4.
            case PickupType.Speed:
                IncreaseSpeed(Speed * value, 10);
                break;
        }
    }

    Transform EventManager_OnRequestPlayer()
    {
        return this.transform;
    }


    /// <summary>
    /// Every spawned gun gets a FlamethrowerFire component added, whatever its slot.
    /// </summary>
    protected override void OnGunSpawned(Gun gun)
    {
        // set flame
        gun.gameObject.AddComponent<FlamethrowerFire>();
    }

    protected override GameObject GetGunForSlot( SlotType slot, bool controllable )
    {
        GameObject prefab = null;

        // find correct gun from database
        var slotInfo = ShipObject.GunSlots.Find( x => x.SlotType == slot );
        // Only a slot listed in ShipObject.GunSlots yields a prefab; for any other slot null is
        // returned.
        if ( slotInfo != null )
        {
            // find correct upgrade index from ship
            UpgradeSlotType upgradeSlotType = controllable ? UpgradeSlotType.PrimairyGun : UpgradeSlotType.SecondaryGun;
            UpgradeSlotInfo upgradeSlotInfo = ShipStats.Upgrades.Find( x => x.SlotType == upgradeSlotType );

            // remap upgrade level into gun upgrade index
            int slotLevel = Mathf.RoundToInt( (float)upgradeSlotInfo.Level / 5f * (float)slotInfo.UpgradeGunNames.Count - 1f );
            slotLevel = Mathf.Clamp( slotLevel, 0, slotInfo.UpgradeGunNames.Count - 1 );

            // The prefab is looked up by the ship data's name rather than by the slot, so every
            // slot of a ship gets the same gun prefab.
            prefab = Database.Instance.GetGun(ShipObject.ShipData.name).Prefab;

            Gun gun = prefab.GetComponent<Gun>();

            if ( controllable )
            {
                // Controllable slots mark the prefab's Gun as able to pitch; other slots leave the
                // prefab's setting as it is.
                gun.CanPitch = true;
            }           
        }
        return prefab;
    }

    protected override ProjectileType GetProjectileForSlot( SlotType slot )
    {
        // SideGunsD and JPSideGunsD fire machine-gun rounds and every other slot fires flak.
        // SetSoundForSlot uses the same mapping to pick its sounds.
        ProjectileType type = ProjectileType.FlakCannon;

        switch ( slot )
        {
            case SlotType.SideGunsD:
            case SlotType.JPSideGunsD:
                type = ProjectileType.MachineGun;
                break;
        }
        return type;
    }

    protected override void GetGunValues(SlotType slot, out float damage, out float fireRate, out float range)
    {

        // These defaults are all overwritten below before the method returns.
        damage = 2;
        fireRate = 1;
        range = 400;

        ProjectileType projectileType = GetProjectileForSlot(slot);

        Database.Projectile databaseProjectile = Database.Instance.GetProjectile(projectileType);
        float calc = GetCalcUpgrade(UpgradeSlotType.PrimairyGun);

        // This is the same value GetPrimaryDamage returns.
        float primaryCalc = setVehicleStats.GetPrimaryDamage(Mathf.Clamp01(Mathf.Lerp(PlayerShipData.PrimaryGunLvlMin, PlayerShipData.PrimaryGunLvlMax, calc) + (PlayerShipData.CommanderPrimaryDamage * commanderData.PrimaryGun)));

        calc = GetCalcUpgrade(UpgradeSlotType.SecondaryGun);

        float secondaryCalc = setVehicleStats.GetAutomaticDamage(Mathf.Clamp01(Mathf.Lerp(PlayerShipData.AutomaticGunLvlMin, PlayerShipData.AutomaticGunLvlMax, calc) + (PlayerShipData.CommanderAutomaticDamage * commanderData.AutomaticGun)));

        // get modifiers from player ship data
        GunSlotTypeModifier modifier = PlayerShipData.GetGunModifiers(slot);

        // modify damage and fire rate by the modifiers
        fireRate = databaseProjectile.ProjectileData.FireRate;

        // The slot must be in GunSlots, or Find returns null and reading Controllable throws.
        // Controllable slots get primary damage at the projectile's fire rate. The others get
        // automatic damage at twice that rate, so a fire rate of 3 becomes 6. Both kinds get range
        // 250.
        if (ShipObject.GunSlots.Find(x => x.SlotType == slot).Controllable)
        {
            damage = primaryCalc * modifier.Damage;
            fireRate = fireRate * 1f;
            range = 100 * 2.5f;
        }
        else
        {
            damage = secondaryCalc * modifier.Damage;
            fireRate = fireRate * 2f;
            range = 100 * 2.5f;

        }

    }


    public float MechDLCTurretsStats()
    {
        float calc = GetCalcUpgrade(UpgradeSlotType.SecondaryGun);
        float secondaryCalc = setVehicleStats.GetAutomaticDamage(Mathf.Clamp01(Mathf.Lerp(PlayerShipData.AutomaticGunLvlMin, PlayerShipData.AutomaticGunLvlMax, calc) + (PlayerShipData.CommanderAutomaticDamage * commanderData.AutomaticGun)));

        // Turret damage is automatic-gun damage scaled by the MainGunsA1 slot modifier.
        GunSlotTypeModifier modifier = PlayerShipData.GetGunModifiers(SlotType.MainGunsA1);

        return secondaryCalc * modifier.Damage;
    }

    protected override AudioClip[] SetSoundForSlot( SlotType slot )
    {
        ProjectileType projectile = GetProjectileForSlot( slot );
        return Database.Instance.GetProjectile( projectile ).ProjectileData.FireSounds;
    }

    // Designer wants to explicitly set the gun 
    public void SetGunForSlot() {
        SetGunForSlot(SlotType.MainGunsA1, Database.Instance.GetGun("PrimaryManualGunsA1").Prefab);
    }

    protected override void SetShipLayer(GameObject go)
    {
        UtilityFunctions.SetLayerRecursively(go, LayerMask.NameToLayer("Player"), -1);
    }

    protected override Fireable AddFireableComponent()
    {
        return gameObject.AddComponent<PlayerFireable>();
    }

    protected override void OnSpeedChanged()
    {
        // Reports speed as a fraction of Speed, so 0.4 of 0.8 gives 0.5. Reversing gives a
        // negative value. With Speed 0 the float division gives infinity or NaN instead of
        // throwing.
        float speed = currentSpeed / Speed;
        EventManager.PlayerSpeedChanged(speed);
    }

    private void SetupPlayerForAI()
    {
        // Publishes this object as the Behavior Designer global variable Player so behaviour trees
        // can read it.
        BehaviorDesigner.Runtime.GlobalVariables.Instance.SetVariable("Player", (BehaviorDesigner.Runtime.SharedGameObject)this.gameObject);
    }

    private static GameObject playerObject;

    public static GameObject GetPlayer()
    {
        return playerObject;
    }

    private static GameObject barrelObject;

    public static GameObject GetBarrel()
    {
        return barrelObject;
    }
}
