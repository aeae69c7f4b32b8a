/*
 * Enemy ship built from its TankType. Start spawns the matching Database tank and registers it,
 * and InitializeShip scales health by a difficulty modifier before the base builds the guns. Every
 * gun slot uses the gun prefab named after the ship data and fires flak shells, with fire sounds
 * taken from that projectile's data. The model goes on the Enemy layer.
 */
using UnityEngine;
using WelbeVel;
using WelbeVel.Utility;

public class Enemy : CharacterShip
{
	public bool IsBoss;
	public TankType TankType;
	protected EnemyShipData shipData;
	protected PlayerShipData playerData;
	protected float difficultyModifier = 1f;

	protected override void Start()
	{
		base.Start();
		SpawnShip(TankType.ToString());
        Register();
	}

    protected virtual void Register()
    {
        EventManager.RegisterEnemy(this.transform);
    }

	protected override AudioClip[] SetSoundForSlot(SlotType slot)
	{
		return Singleton<Database>.Instance.GetProjectile(GetProjectileForSlot(slot)).ProjectileData.FireSounds;
	}

	/// <summary>
	/// Health and difficultyModifier are set before the base call because GetGunValues, which runs
	/// inside the base loop, reads them. For example, EnemyData Health 200 with a modifier of 1.5
	/// gives a start health of 300.
	/// </summary>
	protected override void InitializeShip(ShipObject obj)
	{
		shipData = obj.EnemyData as EnemyShipData;
		playerData = obj.ShipData as PlayerShipData;
		if (shipData != null)
		{
            if (setVehicleStats != null)
            {
                setVehicleStats.PassVehicleSpeed(shipData.Speed);
            }
            difficultyModifier = GetDifficultyModifier();

			Health h = GetComponent<Health>();
			h.StartHealth = shipData.Health * difficultyModifier;
			h.ResetHealth();
		}
		base.InitializeShip(obj);
    }

	/// <summary>
	/// Subclasses override this to replace the difficulty value that EventManager supplies.
	/// </summary>
	protected virtual float GetDifficultyModifier()
	{
		return EventManager.RequestDifficulty();
	}

	protected override GameObject GetGunForSlot(SlotType slot, bool controllable)
	{
        GameObject gun = null;
        
        // Slot and controllable are not used: every slot gets the same gun, found by the ShipData
        // name.
        gun = Singleton<Database>.Instance.GetGun(ShipObject.ShipData.name).Prefab;
		return gun;
	}

	protected override ProjectileType GetProjectileForSlot(SlotType slot)
	{
		// Each listed slot maps to FlakCannon; any other slot gets None.
		ProjectileType projectileType = ProjectileType.None;

		switch (slot)
		{
			case SlotType.MainGunsA1:
				projectileType = ProjectileType.FlakCannon;
				break;
			case SlotType.MainGunsA2:
				projectileType = ProjectileType.FlakCannon;
				break;
			case SlotType.SideGunsB:
				projectileType = ProjectileType.FlakCannon;
				break;
			case SlotType.SideGunsC:
				projectileType = ProjectileType.FlakCannon;
				break;
			case SlotType.SideGunsD:
				projectileType = ProjectileType.FlakCannon;
				break;
			case SlotType.JPMainGunsA1:
				projectileType = ProjectileType.FlakCannon;
				break;
			case SlotType.JPSideGunsB2:
				projectileType = ProjectileType.FlakCannon;
				break;
			case SlotType.JPSideGunsC:
				projectileType = ProjectileType.FlakCannon;
				break;
			case SlotType.JPSideGunsD:
				projectileType = ProjectileType.FlakCannon;
				break;
			default:
				break;
		}
		return projectileType;
	}

	protected override void GetGunValues(SlotType slot, out float damage, out float fireRate, out float range)
	{
		if (shipData != null)
		{
			// Total damage is split across the gun slots, so Damage 30 with a modifier of 1.5 and
			// 3 slots gives 15 per slot. Without EnemyShipData, all three values are 0.
			damage = (shipData.Damage * difficultyModifier) / ShipObject.GunSlots.Count;
			fireRate = shipData.FireRate;
            range = shipData.Range;
		}
		else
		{
			damage = 0f;
			fireRate = 0f;
            range = 0f;
		}

		switch (slot)
		{
			case SlotType.MainGunsA1:
				break;
			case SlotType.MainGunsA2:
				break;
			case SlotType.SideGunsB:
				break;
			case SlotType.SideGunsC:
				break;
			case SlotType.SideGunsD:
				break;
			default:
				break;
		}
	}

	protected override void SetShipLayer(GameObject go)
	{
		go.SetLayerRecursively(LayerMask.NameToLayer("Enemy"), LayerMask.NameToLayer("Wheels"));
	}

	protected override Fireable AddFireableComponent()
	{
		return gameObject.AddComponent<EnemyFireable>();
	}
	public virtual void AddForce(Vector3 force, Vector3 position)
	{
		if (Rigidbody != null)
		{
			// Physics is switched on so the impulse moves the body; nothing here switches it back.
			Rigidbody.isKinematic = false;
			Rigidbody.AddForceAtPosition(force, position, ForceMode.Impulse);
		}
	}

}
