/*
 * Runs a shooting tutorial as a chain of EventManager handlers, each of which advances the page
 * sequence and swaps itself for the next. The steps are: fire, change target, kill an enemy, use a
 * special, then use Repair and finish four seconds later. Setup runs 0.1 seconds after enabling;
 * it finds the player, hides parts of the HUD and makes sure each account special amount is at
 * least 1. During the tutorial, ResetCount writes the amounts back after each special use, and
 * Update keeps health from staying under half. OnDestroy restores the amounts the player actually
 * owns plus any tutorial pickups, then saves.
 */
using UnityEngine;
using DG.Tweening;



public class ShootingTutorial : UIPageSequence
{
    private Player player;//Player reference
    private int TargetCount;
    private bool IsMovingScreen; //bool to check for screen movement
    private float ScreenTimer; //float for screen movement

    //power ups
    private int torpedoCount = 1;
    private int repairCount = 1;
    private int airCount = 1;
    private bool torpedoWasEmpty;
    private bool RepairWasEmtpy;
    private bool AirWasEmtpy;
    private int pickupTorpedo;
    private int pickupAir;
    private int pickupRepair;

    private Health playerHealth;
    private Transform target;

    private void OnEnable()
    {
        // The true argument makes the delay ignore Time.timeScale.
        DOVirtual.DelayedCall(0.1f, () =>
        {
            Initialize();

        }, true);
    }

    void Initialize()
    {
        //Get the first player in the scene
        var p = EventManager.RequestPlayer();
        // Falls back to the object tagged Player when EventManager returns nothing or an object
        // without a Player component.
        if (p != null)
        {
            player = p.GetComponent<Player>();
        }
        if (player == null)
        {
            GameObject pObj = GameObject.FindGameObjectWithTag("Player");
            if (pObj != null)
            {
                player = pObj.GetComponent<Player>();
            }
        }

        if (player == null)
        {
            Debug.LogError("Player is NULL in the ShootingTutorial");
        }

        DOVirtual.DelayedCall(0.1f, () =>
        {
            // The camera yaw is set after a further 0.1-second delay, again on unscaled time.
            GameObject.FindGameObjectWithTag("GameCamera").GetComponent<GameCamera>().yaw = 160;
        }, true);


        // Only reached when both lookups above failed.
        if (!player)
        {          
            player = GameObject.FindGameObjectWithTag("Player").GetComponent<Player>();          
        }
        playerHealth = player.GetComponent<Health>();



        GUIInputController.Instance.TurnOffByName("MissionObjectives");
        GUIInputController.Instance.TurnOffByName("Status");
        GUIInputController.Instance.TurnOffByName("NewControls/Power-Ups");
        GUIInputController.Instance.TurnOffByName("NewControls/Pauze");
        GUIInputController.Instance.TurnOffByName("NewControls/Targetting/MissionTimeBG");

        EventManager.OnPickup += OnPickUp;
        //setup bullet first
        EventManager.OnFireInput += OnFired;

        //setup power ups
        int torpedo = WelbeVel.Singleton<Account>.Instance.SpecialPowerAmounts[SpecialType.Flamethrower];
        // An empty amount is raised to 1 and flagged, while torpedoCount keeps its default of 1; a
        // stored 3 is copied instead, so the later restore writes back 3 plus pickups.
        if (torpedo <= 0)
        {
            WelbeVel.Singleton<Account>.Instance.SpecialPowerAmounts[SpecialType.Flamethrower] = 1;
            torpedoWasEmpty = true;
        }
        else
        {
            torpedoCount = WelbeVel.Singleton<Account>.Instance.SpecialPowerAmounts[SpecialType.Flamethrower];
        }

        int repair = WelbeVel.Singleton<Account>.Instance.SpecialPowerAmounts[SpecialType.Repair];
        if (repair <= 0)
        {
            WelbeVel.Singleton<Account>.Instance.SpecialPowerAmounts[SpecialType.Repair] = 1;
            RepairWasEmtpy = true;
        }
        else
        {
            repairCount = WelbeVel.Singleton<Account>.Instance.SpecialPowerAmounts[SpecialType.Repair];
        }

        int air = WelbeVel.Singleton<Account>.Instance.SpecialPowerAmounts[SpecialType.Airstrike];
        if (air <= 0)
        {
            WelbeVel.Singleton<Account>.Instance.SpecialPowerAmounts[SpecialType.Airstrike] = 1;
            AirWasEmtpy = true;
        }
        else
        {
            airCount = WelbeVel.Singleton<Account>.Instance.SpecialPowerAmounts[SpecialType.Airstrike];
        }

        //ignore save changes
        WelbeVel.Singleton<Account>.Instance.IgnoreSave = true;
    }

    void OnPickUp(PickupType item1, float item2)
    {
        // Pickups are tallied per type so the restore steps can add them on top of the original
        // amounts.
        switch (item1)
        {
            case PickupType.Airstrike:
                pickupAir++;
                break;
            case PickupType.Repair:
                pickupRepair++;
                break;
            case PickupType.Flamethrower:
                pickupTorpedo++;
                break;
        }

        Debug.Log(item1);
    }

    void OnFired()
    {
        // The page advance happens on the first fire input only, because this handler removes
        // itself right after.
        Next();
        Debug.Log("Gun Fire!");

        EventManager.OnFireInput -= OnFired;//clear this event as we wont be looking for gun fire anymore
        EventManager.OnTargetChanged += OnTargetChanged;//setup the next event
    }

    void OnTargetChanged(Transform item)
    {
        Next();
        Debug.Log("Targeted something!");

        EventManager.OnTargetChanged -= OnTargetChanged;//clear this event, as we wont be looking for targets
        EventManager.OnEnemyKilled += OnEnemyKilled;//setup next event
    }

    void OnEnemyKilled(Transform item)
    {
        // Kills are counted across calls; with a threshold of 1, the first kill already advances
        // the page.
        TargetCount += 1;
        Debug.Log("Enemy Killed, total: " + TargetCount);
        if (TargetCount >= 1)//when all targets are killed
        {
            Next();//goto next part of the tutorial
            ShowPoweRups();//set up the power ups
            EventManager.OnEnemyKilled -= OnEnemyKilled;//clear this event
            TargetCount = 0;
            Debug.Log("All targets killed");
        }
    }

    private void ShowPoweRups()
    {
        TargetCount = 0;
        GUIInputController.Instance.TurnOnByName("NewControls/Power-Ups");
        // Repair and Fire stay hidden until ShowHealth turns them back on.
        GUIInputController.Instance.TurnOffByName("NewControls/Power-Ups/Repair");
        GUIInputController.Instance.TurnOffByName("NewControls/Fire");
        EventManager.OnSpecialUsed += OnSpecial;
        // ResetCount stays subscribed until OnDestroy, so every later special use during the
        // tutorial resets the amount to its count plus pickups.
        EventManager.OnSpecialUsed += ResetCount;
        EventManager.OnTargetChanged += OnCheckTarget;
    }

    void OnCheckTarget(Transform item)
    {
        target = item;
    }

    void ResetCount(SpecialType item1, int item2)
    {
        switch (item1)
        {
            case SpecialType.Flamethrower:
                // Example: Flamethrower was 0, so torpedoCount is 1; after a use with one pickup,
                // the amount is set back to 2.
                WelbeVel.Singleton<Account>.Instance.SpecialPowerAmounts[SpecialType.Flamethrower] = torpedoCount + pickupTorpedo ;
                break;
            case SpecialType.Repair:
                WelbeVel.Singleton<Account>.Instance.SpecialPowerAmounts[SpecialType.Repair] = repairCount + pickupRepair;
                break;
            case SpecialType.Airstrike:
               WelbeVel.Singleton<Account>.Instance.SpecialPowerAmounts[SpecialType.Airstrike] = airCount + pickupAir;
                break;

        }
    }

    void OnSpecial(SpecialType item1, int item2)
    {
        TargetCount++;

        Next(); //go to next step
        // Only the first special advances the page here; the Repair stage is handled by OnRepair,
        // which ShowHealth subscribes.
        EventManager.OnSpecialUsed -= OnSpecial;//clear this event
        EventManager.OnTargetChanged -= OnCheckTarget;//clear this event

       
        ShowHealth();

    }

    void ShowHealth()
    {
        GUIInputController.Instance.TurnOnByName("NewControls/Fire");
        GUIInputController.Instance.TurnOnByName("Status");
        GUIInputController.Instance.TurnOnByName("NewControls/Power-Ups/Repair");
        if (playerHealth != null)
        {
            // Setting exactly half matches the Update threshold, which uses a strict less-than, so
            // Update does not react to this drop.
            playerHealth.SetHealth(playerHealth.StartHealth * 0.5f);
        }
        EventManager.OnSpecialUsed += OnRepair;
    }

    void OnRepair(SpecialType item1, int item2)
    {
        // Other specials used at this stage are ignored and leave OnRepair subscribed.
        if(item1 == SpecialType.Repair)
        {
            EventManager.OnSpecialUsed -= OnRepair;
            Next();
            // The true argument runs the four-second delay on unscaled time before the final page
            // and mission completion.
            DOVirtual.DelayedCall(4, CallFinish,true);
        }
    }

    void CallFinish()
    {
        Next();
        MissionEvents.ExternalCompleteMission();
    }

    private void Update()
    {
        if(playerHealth != null)
        {
            // With StartHealth 100, health at 40 triggers RecoverHealth(50); at 50 or above
            // nothing happens.
            if(playerHealth.CurrentHealth < playerHealth.StartHealth * 0.5f)
            {
                playerHealth.RecoverHealth( playerHealth.StartHealth * 0.5f);
            }
        }
    }

    private void OnDestroy()
    {
        //clear out any event callback that we created
        EventManager.OnSpecialUsed -= OnRepair;
        EventManager.OnSpecialUsed -= OnSpecial;
        EventManager.OnSpecialUsed -= ResetCount;
        EventManager.OnTargetChanged -= OnCheckTarget;
        EventManager.OnTargetChanged -= OnTargetChanged;
        EventManager.OnEnemyKilled -= OnEnemyKilled;
        EventManager.OnPickup -= OnPickUp;
        EventManager.OnFireInput -= OnFired;


        //reset count
        WelbeVel.Singleton<Account>.Instance.SpecialPowerAmounts[SpecialType.Airstrike]= (AirWasEmtpy?0:airCount) + pickupAir;
        // Specials that were empty go back to 0 plus pickups, and the others to their original
        // count plus pickups; for example, Airstrike at 0 with two pickups ends at 2.
        WelbeVel.Singleton<Account>.Instance.SpecialPowerAmounts[SpecialType.Flamethrower] = (torpedoWasEmpty?0: torpedoCount) + pickupTorpedo;
        WelbeVel.Singleton<Account>.Instance.SpecialPowerAmounts[SpecialType.Repair] = (RepairWasEmtpy ? 0 : repairCount) + pickupRepair;

        // Saving is re-enabled only after the owned amounts are back in place, and the account is
        // then written immediately.
        WelbeVel.Singleton<Account>.Instance.IgnoreSave = false;
        WelbeVel.Singleton<Account>.Instance.Save();


    }

    private void OnApplicationQuit()
    {
        // Same restore as OnDestroy, but without calling Save here.
        WelbeVel.Singleton<Account>.Instance.SpecialPowerAmounts[SpecialType.Airstrike] = (AirWasEmtpy ? 0 : airCount) + pickupAir;
        WelbeVel.Singleton<Account>.Instance.SpecialPowerAmounts[SpecialType.Flamethrower] = (torpedoWasEmpty ? 0 : torpedoCount) + pickupTorpedo;
        WelbeVel.Singleton<Account>.Instance.SpecialPowerAmounts[SpecialType.Repair] = (RepairWasEmtpy ? 0 : repairCount) + pickupRepair;


        WelbeVel.Singleton<Account>.Instance.IgnoreSave = false;
    }
}
