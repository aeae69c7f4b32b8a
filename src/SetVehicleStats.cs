/*
 * Maps a factor onto vehicle handling and combat values; each result is the MIN constant plus the
 * gap to MAX times the factor, so 0 gives the minimum and 1 the maximum, with no clamping.
 */
using UnityEngine;
using UnityEngine.AI;
using EVP;

public class SetVehicleStats : MonoBehaviour
{
	private const float MIN_SPEED = 5f;

	private const float MAX_SPEED = 15f;

	private const float TIRE_GRIP_MIN = 1.5f;

	private const float TYRE_GRIP_MAX = 3f;

	private const float BRAKE_FORCE_MIN = 20000f;

	private const float BRAKE_FORCE_MAX = 60000f;

	private const float STEERING_LIMIT_MIN = 2f;

	private const float STEERING_LIMIT_MAX = 1.1f;

	private const float ANTI_ROLL_MIN = 0.2f;

	private const float ANTI_ROLL_MAX = 0.5f;

	private const float MIN_ARMOR = 35f;

	private const float MAX_ARMOR = 95f;

	private const float MIN_PRIMARY_DAMAGE = 35f;

	private const float MAX_PRIMARY_DAMAGE = 150f;

	private const float MIN_AUTOMATIC_DAMAGE = 12f;

	private const float MAX_AUTOMATIC_DAMAGE = 55f;

	public const float MAX_AIRSTRIKE = 600f;

	public void PassVehicleSpeed(float vehicleSpeed)
	{
		VehicleController component = base.GetComponent<VehicleController>();
		// Without a VehicleController on this GameObject nothing is changed.
		if (component != null)
		{
			// Forward and reverse share one cap: 0.5 gives 5 + 5 = 10.
			component.maxSpeedForward = MIN_SPEED + 10f * vehicleSpeed;
			component.maxSpeedReverse = MIN_SPEED + 10f * vehicleSpeed;
			component.tireFriction = TIRE_GRIP_MIN + 1.5f* vehicleSpeed;
			component.maxBrakeForce = BRAKE_FORCE_MIN + 40000f * vehicleSpeed;
			// The span is negative, so the ratio falls from 2 to 1.1 as the factor rises.
			component.steeringLimitRatio = STEERING_LIMIT_MIN + -0.9f * vehicleSpeed;
			component.antiRoll = ANTI_ROLL_MIN + 0.3f * vehicleSpeed;
		}
	}

	public float GetArmor(float factor)
	{
		// Factor 0.5 gives 35 + 30 = 65.
		return MIN_ARMOR + 60f * factor;
	}

	public float GetPrimaryDamage(float factor)
	{
		return MIN_PRIMARY_DAMAGE + 115f * factor;
	}

	public float GetAutomaticDamage(float factor)
	{
		// 43 is the span from 12 to 55.
		return MIN_AUTOMATIC_DAMAGE + 43f * factor;
	}
}
