/*
 * A ground unit that spawns its own ship on Start, using GroundType's name as the ID, and
 * registers itself with EventManager as an ally or an enemy. When enemy data is present, the
 * speed, health and per-slot gun damage come from it, with health and damage scaled by the
 * difficulty requested from EventManager. Every slot gets the "AntiTankGun" prefab and the
 * FlakCannon projectile, and Navigation does nothing, so the unit never moves itself.
 */
using UnityEngine;

public class GroundEnemy : CharacterShip 
{
	public GroundType GroundType;

	public bool IsAlly;

	EnemyShipData shipData;
	PlayerShipData playerData;

	/// <summary>
	/// Stays 1 when the ship object carries no EnemyShipData.
	/// </summary>
	float difficultyModifier = 1;

	protected override void Start()
	{
		base.Start();
		SpawnShip(GroundType.ToString());

		if(IsAlly)
		{
			EventManager.RegisterAlly(transform);
		}
		else
		{
			EventManager.RegisterEnemy(transform);
		}
	}

	protected override void InitializeShip(ShipObject obj)
	{
		ShipDataObject shipdata = obj.EnemyData;
		shipData = shipdata as EnemyShipData;
		playerData = obj.ShipData as PlayerShipData;

		if(shipData != null)
		{
			difficultyModifier = EventManager.RequestDifficulty();
			Speed = shipData.Speed;
			Health health = GetComponent<Health>();
			// Health is set and reset before base.InitializeShip runs; Health 100 at difficulty
			// 1.5 gives 150.
			health.StartHealth = shipData.Health * difficultyModifier;
			health.ResetHealth();
		}


		base.InitializeShip(obj);


	}

	protected override GameObject GetGunForSlot(SlotType slot, bool controllable)
	{
		GameObject gunPrefab = null;

        gunPrefab = Database.Instance.GetGun("AntiTankGun").Prefab;


		return gunPrefab;
	}

	protected override ProjectileType GetProjectileForSlot(SlotType slot)
	{
		return ProjectileType.FlakCannon;
	}

	protected override void GetGunValues(SlotType slot, out float damage, out float fireRate, out float range)
	{
		if(shipData != null)
		{
			// Total damage is split evenly across the gun slots: Damage 30 at difficulty 1.5 over
			// 3 slots gives 15 per slot.
			damage = (shipData.Damage*difficultyModifier)/ShipObject.GunSlots.Count;
			fireRate = shipData.FireRate; 
			range = shipData.Range;
		}
		else
		{
			damage = 0;
			fireRate = 0;
			range = 0;
		}
	}

	protected override void SetShipLayer (GameObject go)
	{
		if(IsAlly)
		{
			// The whole hierarchy is moved to the "Ally" or "Enemy" layer, matching IsAlly.
			WelbeVel.Utility.UtilityFunctions.SetLayerRecursively(go, LayerMask.NameToLayer("Ally"), -1);
		}
		else
		{
			WelbeVel.Utility.UtilityFunctions.SetLayerRecursively(go, LayerMask.NameToLayer("Enemy"), -1);
		}
	}

	protected override Fireable AddFireableComponent ()
	{
		return gameObject.AddComponent<GroundFireable>() as GroundFireable;
	}

	protected override void Navigation()
	{
		
	}
}
