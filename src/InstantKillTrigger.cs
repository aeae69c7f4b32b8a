/*
 * Damages the root Health of anything entering this trigger by the airstrike special damage, which
 * is fetched once in Start.
 */
using UnityEngine;

public class InstantKillTrigger : MonoBehaviour {

	private float damage = 0;
	void Start () 
	{
		damage = EventManager.RequestSpecialDamage(SpecialType.Airstrike);
	}
	
	
	void OnTriggerEnter(Collider col)
	{
		Health health = col.transform.root.GetComponent<Health>();
		if (health != null)
		{
			health.Damage(damage);
		}
	}
}
