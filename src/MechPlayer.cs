/*
 * Damages enemies that the mech touches on every frame of contact, for both triggers and
 * collisions. An enemy whose exact type is listed in WalkOverDestroyType takes damage while the
 * mech is above it. During a boost window, which EventManager.OnBoost opens and a DOTween delay
 * closes, an enemy listed in BoostDestroyType takes damage scaled by the CharacterController's
 * speed and is pushed away. All damage is multiplied by deltaTime, so the figures are per second.
 */
using UnityEngine;
using WelbeVel.Tools;
using DG.Tweening;

public class MechPlayer : Player {

    [Header("Mech Player")]
    [TypePopup(typeof(Enemy))]
    public string[] WalkOverDestroyType;

    [TypePopup(typeof(Enemy))]
    public string[] BoostDestroyType;

    protected bool _doboostDamage;

    public float WalkOverDamage = 100;
    public float BoostTouchDamage = 200;

	protected CharacterController _characterController;

    protected override void OnEnable()
    {
        base.OnEnable();

        EventManager.OnBoost += EventManager_OnBoost;

        // If no CharacterController is found, the boost speed factor stays at 1.
        _characterController = GetComponent<CharacterController>();
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        EventManager.OnBoost -= EventManager_OnBoost;
    }

    protected void EventManager_OnBoost(float duration)
    {
        _doboostDamage = true;

        // The window closes after the boost duration, regardless of time scale.
        DOVirtual.DelayedCall(duration, ()=>{_doboostDamage = false;}, ignoreTimeScale: true);
    }

    protected void OnTriggerStay(Collider other)
    {
        CollisionDamage(other.transform);
    }

    protected void OnCollisionStay(Collision collision)
    {
        CollisionDamage(collision.transform);
    }

    protected void CollisionDamage(Transform trans)
    {
		// Searches from the touched transform up through its parents for an Enemy.
		Enemy enemy = trans.GetComponentInParent<Enemy>();

		if(enemy == null)
		{
			enemy = trans.GetComponent<Enemy>();
		}

		Health health = null;

		if(enemy != null)
		{
			health = enemy.transform.GetComponent<Health>();

			foreach(var t in WalkOverDestroyType)
			{
				// Types are compared exactly, so a subclass of a listed type does not match; a
				// name that Type.GetType cannot resolve never matches.
				if(enemy.GetType() == System.Type.GetType(t))
				{
                    // The offset is projected onto the mech's up axis. Above 0.3 the mech counts
                    // as on top, and the damage grows with height: up = 2 and WalkOverDamage 100
                    // give 200 per second.
                    float up = Vector3.Dot((transform.position - enemy.transform.position), transform.up);

                    if (up > 0.3f && health != null && Vector3.Dot(enemy.transform.position - transform.position , transform.up) < 0)
					{
						health.Damage(WalkOverDamage * up * Time.deltaTime);
					}

					break;
				}
			}

            if(_doboostDamage == true)
            {
                foreach(var t in BoostDestroyType)
                {
                    if(enemy.GetType() == System.Type.GetType(t))
                    {

						float speed = 1;
						if(_characterController != null)
						{
							// The factor is the speed divided by 40, clamped below to at most 1:
							// 20 units/s gives 0.5, so 200 * 0.5 = 100 damage per second.
							speed = _characterController.velocity.magnitude / 40;
						}


						if(health != null)
						{
							health.Damage(BoostTouchDamage * Mathf.Clamp01(speed) * Time.deltaTime);
						}

                        // The push points along the mech's forward axis, tilted up by 0.3 before
                        // normalizing, with a strength of 750.
                        enemy.AddForce(Vector3.Normalize(transform.forward + new Vector3(0, 0.3f, 0))*750, transform.position);
						
						break;
                    }

                }
            }
		}
	}
}
