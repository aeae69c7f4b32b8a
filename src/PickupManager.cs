/*
 * Turns drop opportunities broadcast through EventManager into spawned pickup objects. A roll
 * decides whether anything drops, SelectPickup chooses the type, and the prefab for that type is
 * instantiated at the given position. Gold drops are capped by maxGoldPickUpsPerLevel, and gold
 * rolls beyond the cap become cash.
 */
using UnityEngine;

public class PickupManager : MonoBehaviour
{
    private PickupType pickup;
    private int getPickup;
    private int goldCounter;
    public int maxGoldPickUpsPerLevel = 5;


    private void OnEnable() 
    {
        EventManager.OnDropPickup += EventManager_OnDropPickup;
    }

    private void OnDisable()
    {
        EventManager.OnDropPickup -= EventManager_OnDropPickup;
    }

    /// <summary>
    /// The opportunity to create a pickup has occured; there is a 24% chance of creation occuring.  
    /// </summary>
    /// <param name="position"></param>
    private void EventManager_OnDropPickup(Vector3 position)
    {
        // Integer Range excludes its maximum, so this yields 0 to 99, and values 0 to 23 pass: 24
        // of 100.
        int chance = UnityEngine.Random.Range(0, 100);
        if (chance <= 23)
        {
            SelectPickup();
            getPickup = (int)pickup;

            Database.Pickup pickUpSelect = WelbeVel.Singleton<Database>.Instance.GetPickup((PickupType)getPickup);
            // Created under this transform and then detached, so it keeps its world rotation and
            // scale; its position is overwritten right after.
            GameObject pickupInstantie = Instantiate(pickUpSelect.Prefab, transform);
            pickupInstantie.transform.parent = null;
            pickupInstantie.transform.position = position;
        }
    }

    /// <summary>
    /// Selects the pickup type (Repair: 3/23, Airstrike: 3/23, Flamethrower: 3/23, Gold: 3/23 until the per-level limit, Cash: the rest).
    /// </summary>
    private void SelectPickup()
    {
        // The maximum is exclusive, so the roll is 1 to 23; values 13 to 23 give Cash with chance
        // 11/23.
        int chanceSelect = UnityEngine.Random.Range(1, 24);
        if (chanceSelect <= 3)
        {
            pickup = PickupType.Repair;
        }
        else if (chanceSelect <= 6)
        {
            pickup = PickupType.Airstrike;
        }
        else if (chanceSelect <= 9)
        {
            pickup = PickupType.Flamethrower;
        }
        else if (chanceSelect <= 12)
        {
            // goldCounter is private and incremented only here, so after maxGoldPickUpsPerLevel
            // gold drops (5 by default), every later gold roll yields cash for as long as this
            // component exists.
            if (goldCounter >= maxGoldPickUpsPerLevel)
            {
                pickup = PickupType.Cash;

            }
            else
            {
                pickup = PickupType.Gold;
                goldCounter++;
            }
        }
        else if (chanceSelect <= 23)
        {
            pickup = PickupType.Cash;
        }

    }
}
