/*
 * Fires a special power when EventManager reports a use of the matching SpecialType. A torpedo use
 * fires a fan of three torpedoes ahead of the camera and a missile use fires one missile at this
 * position, with projectiles placed on per-type layers.
 */
using UnityEngine;
using WelbeVel;
using WelbeVel.Utility;

public class SpecialFireable : Fireable
{
	[Header("Special Power variables")]
	public SpecialType SpecialPowerType;

	private void OnEnable()
	{
		EventManager.OnSpecialUsed += EventManager_OnSpecialUsed;
		// Default damage, set again on every enable; InitializeSpecial replaces it for torpedoes
		// and missiles.
		damage = 100f;
	}

	private void OnDisable()
	{
		EventManager.OnSpecialUsed -= EventManager_OnSpecialUsed;
	}

	private void EventManager_OnSpecialUsed(SpecialType type, int amount)
	{
		if (type == SpecialPowerType)
		{
			FireSpecial();
		}
	}

	public void InitializeSpecial(float mainDamage)
	{
		switch (SpecialPowerType)
		{
			case SpecialType.Torpedo:
				// Torpedoes deal 1.5 times the main damage, so 40 gives 60.
				damage = mainDamage * 1.5f;
				break;
			case SpecialType.Missile:
				damage = mainDamage * 1.0f;
				break;
		}
	}

	private void FireSpecial()
	{
		switch (SpecialPowerType)
		{
			case SpecialType.Torpedo:
				Transform cam = Camera.main.transform;
				Vector3 forwardVector = Camera.main.transform.forward;
				// The flattened camera forward is not normalized, so the 750 shrinks with camera
				// pitch. At 30 degrees down, the targets land about 650 ahead, with the outer two
				// 50 to each side.
				OnFireCommand(this.transform.position + (new Vector3(forwardVector.x, 0, forwardVector.z) * 750f) + (cam.right * 50f), null, true);
				OnFireCommand(this.transform.position + (new Vector3(forwardVector.x, 0, forwardVector.z) * 750f), null, true);
				OnFireCommand(this.transform.position + (new Vector3(forwardVector.x, 0, forwardVector.z) * 750f) - (cam.right * 50f), null, true);
				break;
			case SpecialType.Missile:
				OnFireCommand(this.transform.position, null);
				break;
		}
	}

	protected override GameObject SpawnProjectile()
	{
		GameObject go = EventManager.RequestSpawnProjectile(shell);
		SetLayer(go);
		return go;
	}

	protected override void SetLayer(GameObject go)
	{
		string layer = "SpecialPower";
		switch (SpecialPowerType)
		{
			case SpecialType.Torpedo:
				layer = "SpecialPower";
				break;
			case SpecialType.Airstrike:
				layer = "SpecialPower";
				break;
			case SpecialType.Missile:
				layer = "EnemyDetection";
				break;
		}
		go.SetLayerRecursively(LayerMask.NameToLayer(layer));
	}

	protected override bool CanAttack(Gun gun)
	{
		return true;
	}
}
