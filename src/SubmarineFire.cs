/*
 * Puts torpedo and homing missile fire behind a one-second cooldown each and reports each accepted
 * shot to EventManager as a used special. Both handlers do nothing unless primaryTorpedoFire is
 * true.
 */
using UnityEngine;

public class SubmarineFire : MonoBehaviour
{
    private float previousTorpedoFireTime = 0f; // time of last fire
    private float previousHomingFireTime; // time of last fire
    private float torpedoCooldown = 1f; // cool down time before the next shot
    private float homingMissileCooldown = 1f; // cool down time before the next shot
    private bool primaryTorpedoFire = false;
    public GameObject[] enableOnPrimaryFire;

    void OnEnable()
    {
       
    }
    void EventManager_OnSpecialClick(SpecialType specialType, int fireAmount)
    {
        if (primaryTorpedoFire == false)
            return;

        // A shot at time 10.0 blocks further shots until Time.time reaches 11.0; this check runs
        // before the type check.
        if (previousTorpedoFireTime + torpedoCooldown > Time.time)
            return;
        

        if (specialType == SpecialType.Torpedo && fireAmount == 1)
        {
             previousTorpedoFireTime = Time.time;
             EventManager.SpecialUsed(SpecialType.Torpedo, 1);
        }
    }

    void OnDisable()
    {
        if (primaryTorpedoFire)
            EventManager.OnFireInput -= EventManager_OnFireInput;
    }

    void EventManager_OnFireInput()
    {
        if (primaryTorpedoFire == false)
            return;

        // previousHomingFireTime starts at 0, so no missile fires during the first second of play.
        if (previousHomingFireTime + homingMissileCooldown > Time.time)
            return;

        previousHomingFireTime = Time.time;
        EventManager.SpecialUsed(SpecialType.Missile, 1);
    }


}
