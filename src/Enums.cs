// Game-wide enums. Where code casts ints, the order below is what it relies on.

/// <summary>
/// Tank ids; a value's name is the Database tank ID it spawns and its number the tank's index.
/// The ships at indices 7 to 10 are the mechs (CanPlayMission, GamePlayButtonUI).
/// </summary>
public enum TankType
{
    Tank0,
    Tank1,
    Tank2,
    Tank3,
    Tank4,
    Tank5,
    Tank6,
    Mech7,
    Mech8,
    Mech9,
    Mech10
}

/// <summary>
/// Index into SetAI.AI.
/// </summary>
public enum AIType
{
    Invader,
    Patrol,
    Convoy,
    ConvoyDefence,
    Boss
}

/// <summary>
/// Saved as int; 1 (Touch) is the default.
/// </summary>
public enum ControlType
{
    Tilt,
    Touch
}

/// <summary>
/// Index into InputManager.ThrottleControls; saved as int, 1 (Joystick) is the default.
/// </summary>
public enum ThrottleType
{
    Paddels,
    Joystick,
    Auto
}

public enum CurrencyType
{
    SoftCurrency,
    HardCurrency
}

/// <summary>
/// Same numbers as LoadInScenes.Difficulty.
/// </summary>
public enum DifficultyType
{
    Easy,
    Hard,
    Veteran
}

public enum PickupType
{
    Cash,
    Gold,
    Repair,
    Airstrike,
    Torpedo,
    Missile,
    Flamethrower,
    Speed,
    DamageIncrease
}

public enum ProjectileType
{
    None,
    MachineGun,
    FlakCannon,
    GlowingFlankCannon,
    HomingMissile,
    Flamethrower
}

public enum SlotType
{
    MainGunsA1,
    MainGunsA2,
    SideGunsB,
    SideGunsC,
    SideGunsD,
    JPMainGunsA1,
    JPSideGunsB2,
    JPSideGunsC,
    JPSideGunsD
}

/// <summary>
/// Runs 0..N-1: Account loops over the values by casting ints.
/// </summary>
public enum SpecialType
{
    Torpedo,
    Missile,
    Airstrike,
    Repair,
    Flamethrower
}

/// <summary>
/// Runs 0..N-1: default ship stats hold one entry per value, cast from its index.
/// </summary>
public enum UpgradeSlotType
{
    PrimairyGun,
    SecondaryGun,
    SpecialGun,
    Armor,
    Speed
}

public enum DialogueCharacterID
{
}

public enum FactionType
{
}

public enum FlagCategory
{
}

/// <summary>
/// A value's name is the Database tank ID of the ground defence it spawns.
/// </summary>
public enum GroundType
{
}

public enum ConditionType
{
    DestroyTargets,
    ReachDestination,
    ProtectTargets,
    TimeLimit,
    EnableGameObjects,
    SubscribeToGlobal
}

public enum SpawnConditionType
{
    EnemyShips,
    AllyShips
}

public enum SpawnType
{
}
