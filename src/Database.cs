/*
 * Keeps serializable lists of game data entries on a single shared Database instance and looks
 * entries up by ID or type. Each getter finds the first match with List.Find and logs an error
 * when nothing matches. It then passes the entry to a matching Init method. That method fills an
 * empty asset reference by loading it from the entry's path string through
 * UtilityFunctions.GetAsset. The loaded asset is written back into the entry, so later lookups of
 * the same entry reuse it without loading again.
 */
using System.Collections.Generic;
using UnityEngine;
using WelbeVel;
using WelbeVel.Utility;

#region Resources

/// <summary>
/// Closes the generic ResourceProperty over Sprite so it exists as a named serializable type.
/// </summary>
[System.Serializable]
public class ResourceSprite : ResourceProperty<Sprite>
{
}

[System.Serializable]
public class ResourceGameObject : ResourceProperty<GameObject>
{
}

#endregion

/// <summary>
/// The database contains all the references to every piece of game data.
/// Every time data is requested, check if the prefab is null, since calling GetTank for example will always result in a
/// prefab object, if no prefab is found it will check for a path and try to return one from there.
/// </summary>
public class Database : Singleton<Database>
{
    /// <summary>
    /// Shell and HitEffect may be left empty in the inspector. InitProjectile then loads them from
    /// Path and HitEffectPath the first time GetProjectile returns this entry.
    /// </summary>
    [System.Serializable]
    public class Projectile
    {
        public ProjectileType Type;
        public GameObject Shell;
        public GameObject HitEffect;
        public ProjectileData ProjectileData;

        public string Path = string.Empty;
        public string HitEffectPath = string.Empty;
    }

    /// <summary>
    /// InitShip fills Prefab and PlaceHolder from Path and PlaceholderPath, each one on its own.
    /// </summary>
    [System.Serializable]
    public class Ship
    {
        public string ID;
        public GameObject Prefab;
        public GameObject PlaceHolder; //Used as main world representation when ship is not activated

        public bool ShopItem;
        public FactionType FactionType;

        public string Path = string.Empty;
        public string PlaceholderPath = string.Empty;
    }

    /// <summary>
    /// Found by ID or by list index. InitTank loads Prefab from Path while Prefab is still null.
    /// </summary>
    [System.Serializable]
    public class Tank
    {
        public string ID;
        public GameObject Prefab;

        public bool ShopItem;
        public TankType TankType;

        public string Path = string.Empty;
    }

    [System.Serializable]
    public class Enemy
    {
        public TankType Type;
        public GameObject Prefab;

        public string Path = string.Empty;
    }

    [System.Serializable]
    public class Gun
    {
        public string ID;
        public GameObject Prefab;

        public string Path = string.Empty;
    }

    [System.Serializable]
    public class Pickup
    {
        public PickupType Type;
        public GameObject Prefab;

        public string Path = string.Empty;
    }

    /// <summary>
    /// Has no path field, so DialogueData must be assigned directly, because GetDialogueData does
    /// no loading.
    /// </summary>
    [System.Serializable]
    public class Dialogue
    {
        public string DialogueID;
        public DialogueData DialogueData;
    }

    [System.Serializable]
    public class DialogueCharacter
    {
        public DialogueCharacterID DialogueCharacterID;
        public string Name;
        public Sprite Sprite;

        public string Path = string.Empty;
    }

    /// <summary>
    /// InitFlag loads Icon as a Sprite from Path and Texture from Path2.
    /// </summary>
    [System.Serializable]
    public class Flag
    {
        public string ID;
        public Sprite Icon;
        public Texture Texture;
        public FlagCategory FlagCat;

        public string Path = string.Empty;
        public string Path2 = string.Empty;
    }

    /// <summary>
    /// Every lookup uses List.Find, which returns the first match. If an ID or type appears twice
    /// in a list, the later entry is never returned.
    /// </summary>
    public List<Projectile> Projectiles = new List<Projectile>();
    public List<Tank> Tanks = new List<Tank>();
    public List<Enemy> Enemies = new List<Enemy>();
    public List<Gun> Guns = new List<Gun>();
    public List<SpecialGun> SpecialGuns = new List<SpecialGun>();
    public List<Pickup> Pickups = new List<Pickup>();
    public List<Dialogue> Dialogues = new List<Dialogue>();
    public List<DialogueCharacter> DialogueCharacters = new List<DialogueCharacter>();
    public List<Flag> Flags = new List<Flag>();

    /// <summary>
    /// GetCommander matches these assets by their Unity object name, not by the Name field declared
    /// on CommanderDataObject.
    /// </summary>
    public List<CommanderDataObject> Commanders = new List<CommanderDataObject>();

    public List<MissionDataObject> Missions = new List<MissionDataObject>();

    /// <summary>
    /// Levels count from 1: level 1 gives Missions[0] and level 3 gives Missions[2]. Level 0 or any
    /// negative level is clamped to index 0, so levels 0 and 1 both return the first mission. A
    /// level above Missions.Count throws ArgumentOutOfRangeException.
    /// </summary>
    public MissionDataObject GetMission(int level)
    {
        return Missions[Mathf.Max(level - 1, 0)];
    }

    public CommanderDataObject GetCommander(string Name)
    {
        // x.name is the UnityEngine.Object name of the asset, which is normally its file name, for
        // example an asset saved as Commander.
        CommanderDataObject commander = Commanders.Find(x => x.name == Name);

        if (commander == null)
        {
            Debug.LogError("Unable to find Commander!");
        }

        return commander;
    }

    public Gun GetGun(string ID)
    {
        Gun gun = Guns.Find(x => x.ID == ID);

        if (gun == null)
        {
            Debug.LogError("Unable to find Gun! ID: " + ID);
        }

        // InitGun runs on every call but only loads while Prefab is null. The asset is therefore
        // loaded once per entry and then kept in the entry.
        InitGun(gun);
        return gun;
    }

    public Tank GetTank(string ID)
    {
        Tank tank = Tanks.Find(x => x.ID == ID);

        if (tank == null)
        {
            Debug.LogError("Unable to find Ship: " + ID);
        }

        InitTank(tank);
        return tank;
    }

    public Tank GetTank(int index)
    {
        // Indexes the list directly, so an index outside the list throws before the null check is
        // reached.
        Tank tank = Tanks[index];

        if (tank == null)
        {
            Debug.LogError("Unable to find Ship!");
        }

        InitTank(tank);
        return tank;
    }

    public PlayerShipData GetTankData(int index)
    {
        // Goes through GetTank first, so an entry that has only a path still gets its prefab
        // loaded before the ShipObject component is read. The explicit cast throws
        // InvalidCastException if ShipData is not a PlayerShipData.
        return (PlayerShipData)GetTank(index).Prefab.GetComponent<ShipObject>().ShipData;
    }

    public Enemy GetEnemy(TankType type)
    {
        Enemy enemy = Enemies.Find(x => x.Type == type);

        if (enemy == null)
        {
            Debug.LogError("Unable to find Enemy!");
        }

        InitEnemy(enemy);
        return enemy;
    }

    public Projectile GetProjectile(ProjectileType type)
    {
        Projectile projectile = Projectiles.Find(x => x.Type == type);

        if (projectile == null)
        {
            Debug.LogError("Unable to find Projectile!");
        }

        InitProjectile(projectile);
        return projectile;
    }

    public Pickup GetPickup(PickupType type)
    {
        Pickup pickup = Pickups.Find(x => x.Type == type);

        if (pickup == null)
        {
            Debug.LogError("Unable to find Pickup!");
        }

        InitPickup(pickup);
        return pickup;
    }

    public DialogueData GetDialogueData(string ID)
    {
        // Only the DialogueData of the matching entry is returned. Dialogues have no path, so no
        // lazy loading happens here.
        DialogueData data = Dialogues.Find(x => x.DialogueID == ID).DialogueData;

        if (data == null)
        {
            Debug.LogError("Unable to find DialogueData!");
        }

        return data;
    }

    public DialogueCharacter GetDialogueCharacter(DialogueCharacterID ID)
    {
        DialogueCharacter data = DialogueCharacters.Find(x => x.DialogueCharacterID == ID);

        if (data == null)
        {
            Debug.LogError("Unable to find DialogueCharacter!");
        }

        InitDialogueCharacter(data);
        return data;
    }

    public Flag GetFlag(string ID)
    {
        // Unlike the other getters, this one logs nothing when no flag matches. InitFlag accepts
        // null, so the caller quietly receives null.
        var flag = Flags.Find(x => x.ID == ID);

        InitFlag(flag);
        return flag;
    }

    #region Utility

    /// <summary>
    /// Loads only when Prefab is null and Path is not empty. A prefab assigned in the inspector
    /// always wins over the path, and the loaded object stays in the entry.
    /// </summary>
    void InitGun(Gun obj)
    {
        if (obj.Prefab == null)
        {
            if (string.IsNullOrEmpty(obj.Path) == false)
            {
                obj.Prefab = UtilityFunctions.GetAsset<GameObject>(obj.Path);
            }
        }
    }

    void InitShip(Ship obj)
    {
        if (obj.Prefab == null)
        {
            if (string.IsNullOrEmpty(obj.Path) == false)
            {
                obj.Prefab = UtilityFunctions.GetAsset<GameObject>(obj.Path);
            }
        }
        // The placeholder is handled separately from the prefab. One of the two can be assigned in
        // the inspector while the other is loaded from its path.
        if (obj.PlaceHolder == null)
        {
            if (string.IsNullOrEmpty(obj.PlaceholderPath) == false)
            {
                obj.PlaceHolder = UtilityFunctions.GetAsset<GameObject>(obj.PlaceholderPath);
            }
        }
    }

    void InitTank(Tank obj)
    {
        if (obj.Prefab == null)
        {
            if (string.IsNullOrEmpty(obj.Path) == false)
            {
                obj.Prefab = UtilityFunctions.GetAsset<GameObject>(obj.Path);
            }
        }
    }

    void InitEnemy(Enemy obj)
    {
        if (obj.Prefab == null)
        {
            if (string.IsNullOrEmpty(obj.Path) == false)
            {
                obj.Prefab = UtilityFunctions.GetAsset<GameObject>(obj.Path);
            }
        }
    }

    void InitProjectile(Projectile obj)
    {
        if (obj.Shell == null)
        {
            if (string.IsNullOrEmpty(obj.Path) == false)
            {
                obj.Shell = UtilityFunctions.GetAsset<GameObject>(obj.Path);
            }
        }

        // The hit effect is resolved on its own from HitEffectPath, so a projectile can have a
        // loaded shell and no hit effect, or the other way round.
        if (obj.HitEffect == null)
        {
            if (string.IsNullOrEmpty(obj.HitEffectPath) == false)
            {
                obj.HitEffect = UtilityFunctions.GetAsset<GameObject>(obj.HitEffectPath);
            }
        }
    }

    void InitPickup(Pickup obj)
    {
        if (obj.Prefab == null)
        {
            if (string.IsNullOrEmpty(obj.Path) == false)
            {
                obj.Prefab = UtilityFunctions.GetAsset<GameObject>(obj.Path);
            }
        }
    }

    /// <summary>
    /// Public and null-tolerant, unlike the private Init methods, so callers can pass the result of
    /// a failed lookup.
    /// </summary>
    public void InitFlag(Flag obj)
    {
        if (obj != null)
        {
            if (obj.Icon == null)
            {
                if (string.IsNullOrEmpty(obj.Path) == false)
                {
                    // The icon passes Path as both arguments to GetAsset. The texture below passes
                    // string.Empty as the second argument.
                    obj.Icon = UtilityFunctions.GetAsset<Sprite>(obj.Path, obj.Path);
                }
            }
            if (obj.Texture == null)
            {
                if (string.IsNullOrEmpty(obj.Path2) == false)
                {
                    obj.Texture = UtilityFunctions.GetAsset<Texture>(obj.Path2, string.Empty);
                }
            }
        }
    }

    /// <summary>
    /// Resolves the assets of every flag in a list at once. A null entry is skipped by the
    /// single-flag overload.
    /// </summary>
    public void InitFlag(List<Flag> flags)
    {
        foreach (var item in flags)
        {
            InitFlag(item);
        }
    }

    /// <summary>
    /// Follows the same lazy pattern as the flag icon, calling GetAsset&lt;Sprite&gt; with Path as
    /// both arguments.
    /// </summary>
    void InitDialogueCharacter(DialogueCharacter obj)
    {
        if (obj.Sprite == null)
        {
            if (string.IsNullOrEmpty(obj.Path) == false)
            {
                obj.Sprite = UtilityFunctions.GetAsset<Sprite>(obj.Path, obj.Path);
            }
        }
    }

    #endregion
}
