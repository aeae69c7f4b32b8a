using UnityEngine;

/// <summary>
/// Holds all the modifiers and stats for a given ship used by the enemies.
/// </summary>
[CreateAssetMenu(fileName = "EnemyShipData", menuName = "Warships/EnemyShipData", order = 1)]
[System.Serializable]
public class EnemyShipData : ShipDataObject
{
    [Header("Enemy Info")]
    public int DestructionReward;

    [Header("Damage")]
    public float Damage;
    public float FireRate;
    public float Range;

    [Header("Stats")]
    public float Health;
    public float Speed;
}
