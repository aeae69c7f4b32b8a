/*
 * Accumulates totals of gold and cash picked up and the destruction rewards of killed ships, and
 * reports the player's lost health as DamageCost. It subscribes in Awake and unsubscribes in
 * OnDestroy, and the static Instance points to the most recently awakened component.
 */
using UnityEngine;

/// <summary>
/// Used to track meta currency events.
/// </summary>
public class GameStats : MonoBehaviour
{
    [HideInInspector]
    public Player player;
    public float TotalPickedUpCash;
    public float TotalPickedUpGold;
    public int UnitsDestroyed;

    public static GameStats Instance;

    /// <summary>
    /// Health lost, rounded to the nearest integer: StartHealth 100 and CurrentHealth 62.6 give 37.
    /// Returns 0 before a player registers or when the player has no Health.
    /// </summary>
    public int DamageCost
    {
        get
        {
            if (player == null) return 0;
            Health playerHealth = player.GetComponent<Health>();
            if (playerHealth != null)
                return Mathf.RoundToInt(playerHealth.StartHealth - playerHealth.CurrentHealth);
            return 0;
        }
    }

    void Awake()
    {
        Instance = this;
        EventManager.OnPickup += OnPickup;
        EventManager.OnRegisterPlayer += RegisterPlayer;
        EventManager.OnEnemyKilled += OnEnemyKilledCounter;
        // Ally kills feed the same counter, but only ships whose Data is EnemyShipData add
        // anything.
        EventManager.OnAllyKilled += OnEnemyKilledCounter;
    }

    void RegisterPlayer(Transform trans)
    {
        player = trans.GetComponent<Player>();
    }

    private void OnDestroy()
    {
        EventManager.OnPickup -= OnPickup;
        EventManager.OnEnemyKilled -= OnEnemyKilledCounter;
        EventManager.OnAllyKilled -= OnEnemyKilledCounter;
        EventManager.OnRegisterPlayer -= RegisterPlayer;
    }

    /// <summary>
    /// Adds the ship's DestructionReward rather than 1, so UnitsDestroyed is a sum of rewards; a
    /// killed object without CharacterShip, or with other data, adds nothing.
    /// </summary>
    void OnEnemyKilledCounter(Transform trans)
    {
        CharacterShip ship = trans.GetComponent<CharacterShip>();
        if (ship != null)
        {
            if (ship.Data is EnemyShipData)
            {
                EnemyShipData enemyData = (EnemyShipData)ship.Data;
                if (enemyData != null)
                    UnitsDestroyed += enemyData.DestructionReward;
            }
        }
    }

    void OnPickup(PickupType pickupType, float value)
    {
        // Pickup types other than Gold and Cash leave both totals unchanged.
        switch (pickupType)
        {
            case PickupType.Gold:
                TotalPickedUpGold += value;
                break;
            case PickupType.Cash:
                TotalPickedUpCash += value;
                break;
        }
    }
}
