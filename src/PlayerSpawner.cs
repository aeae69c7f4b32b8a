/*
 * On Awake, spawns the player prefab at this transform and, if a turret prefab is set, a turret
 * 2.5 units higher as a child of the player. It then registers the player with EventManager and
 * unparents it. With useShipOverride on, it first writes OverrideVehicle's numeric value to
 * Account's CurrentShipIndex.
 */
using UnityEngine;

public class PlayerSpawner : MonoBehaviour
{
    public GameObject PlayerPrefab;
    public GameObject TurretPrefab;
    bool playerSpawned = false;

    [Header("Only use this to test, turn it off after!!")]
    public bool useShipOverride;
    public TankType OverrideVehicle;

    void Awake()
    {
        if (useShipOverride)
        {
            WelbeVel.Singleton<Account>.Instance.CurrentShipIndex = (int)OverrideVehicle;
        }
        playerSpawned = true;

        GameObject player = Instantiate(PlayerPrefab, transform.position, transform.rotation, transform);
        if (TurretPrefab != null)
        {
            GameObject turret = Instantiate(TurretPrefab, new Vector3(transform.position.x, transform.position.y + 2.5f, transform.position.z), transform.rotation, player.transform);
            turret.SetActive(true);
        }
        EventManager.RegisterPlayer(player.transform);
        // Only the player is unparented, so the turret stays attached to it.
        player.transform.SetParent(null);
        playerSpawned = true;

    }
}
