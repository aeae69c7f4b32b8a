/*
 * Binds a car's collision and exhaust-smoke effect handlers to integer IDs and lets callers drive
 * them by EffectType instead of raw IDs. The inherited Awake sets up the shared collection and
 * then calls Instantiation, which registers each assigned handler under its ID. Collision types
 * map one-to-one onto an ID. ExhaustSmoke is a group: each public method loops over the exhaust
 * array and applies the same action to every exhaust's own ID.
 */
using UnityEngine;
using WelbeVel.Effects.Api;
using WelbeVel.Effects.Impl;
using WelbeVel.Pool.Api;
using WelbeVel.Pool.Impl;

public class CarEffects : EffectsHandler
{
	/// <summary>
	/// Each member's integer value is also its collection ID through GetID. ExhaustSmoke is never
	/// registered under its own value; it only serves as the base from which the per-exhaust IDs
	/// are offset.
	/// </summary>
	public enum EffectType
	{
		CollisionHit,
		CollisionCriticalHit,
		CollisionLooping,
		ExhaustSmoke,
	};

	private const int BaseExhaustID = 10;

	[SerializeField]
	protected EffectHandlerBase _collisionHit;

	[SerializeField]
	protected EffectHandlerBase _collisionCriticalHit;

	[SerializeField]
	protected EffectHandlerBase _collisionLooping;

	[SerializeField]
	protected EffectHandlerBase[] _exhaustSmokes;

	public EffectHandlerBase CollisionHit { get { return _collisionHit; } }
	public EffectHandlerBase CollisionCriticalHit { get { return _collisionCriticalHit; } }
	public EffectHandlerBase CollisionLooping { get { return _collisionLooping; } }
	public EffectHandlerBase[] ExhaustSmokes { get { return _exhaustSmokes; } }

	/// <summary>
	/// For ExhaustSmoke these add up, or look through, every exhaust id, as Play does.
	/// </summary>
	public int GetCountAlive(EffectType effectType)
	{
		// ExhaustSmoke has no single handler, so the count is summed over the per-exhaust IDs
		// instead of being looked up by the group's own value.
		if (effectType == EffectType.ExhaustSmoke)
		{
			int count = 0;
			for (int i = 0; i < _exhaustSmokes.Length; i++)
			{
				count += _collection.CountAlive(GetExhaustSmokeID(i));
			}
			return count;
		}
		return _collection.CountAlive(GetID(effectType));
	}

	public bool IsPlaying(EffectType effectType)
	{
		if (effectType == EffectType.ExhaustSmoke)
		{
			for (int i = 0; i < _exhaustSmokes.Length; i++)
			{
				if (IsPlaying(GetExhaustSmokeID(i)))
				{
					return true;
				}
			}
			return false;
		}
		return IsPlaying(GetID(effectType));
	}

	public void Play(EffectType effectType)
	{
		if (effectType == EffectType.ExhaustSmoke)
		{
			for (int i = 0; i < _exhaustSmokes.Length; i++)
			{
				Play(GetExhaustSmokeID(i));
			}
		}
		else
		{
			Play(GetID(effectType));
		}
	}

	public void Play(EffectType effectType, Vector3 position)
	{
		if (effectType == EffectType.ExhaustSmoke)
		{
			for (int i = 0; i < _exhaustSmokes.Length; i++)
			{
				Play(GetExhaustSmokeID(i), position);
			}
		}
		else
		{
			Play(GetID(effectType), position);
		}
	}

	public void Play(EffectType effectType, Vector3 position, Quaternion rotation)
	{
		if (effectType == EffectType.ExhaustSmoke)
		{
			for (int i = 0; i < _exhaustSmokes.Length; i++)
			{
				Play(GetExhaustSmokeID(i), position, rotation);
			}
		}
		else
		{
			Play(GetID(effectType), position, rotation);
		}
	}

	public void Pause(EffectType effectType)
	{
		if (effectType == EffectType.ExhaustSmoke)
		{
			for (int i = 0; i < _exhaustSmokes.Length; i++)
			{
				Pause(GetExhaustSmokeID(i));
			}
		}
		else
		{
			Pause(GetID(effectType));
		}
	}

	public void Stop(EffectType effectType)
	{
		if (effectType == EffectType.ExhaustSmoke)
		{
			for (int i = 0; i < _exhaustSmokes.Length; i++)
			{
				Stop(GetExhaustSmokeID(i));
			}
		}
		else
		{
			Stop(GetID(effectType));
		}
	}

	protected override void Instantiation()
	{
		// Unassigned single handlers are skipped here. Exhaust entries are passed on one by one,
		// and a null entry is then logged and skipped by the base Add.
		if (_collisionHit != null)
		{
			Add(GetID(EffectType.CollisionHit), _collisionHit);
		}

		if (_collisionCriticalHit != null)
		{
			Add(GetID(EffectType.CollisionCriticalHit), _collisionCriticalHit);
		}

		if (_collisionLooping != null)
		{
			Add(GetID(EffectType.CollisionLooping), _collisionLooping);
		}

		if (_exhaustSmokes != null)
		{
			for (int i = 0; i < _exhaustSmokes.Length; i++)
			{
				Add(GetExhaustSmokeID(i), _exhaustSmokes[i]);
			}
		}
	}

	protected int GetExhaustSmokeID(int i)
	{
		// The ID is ExhaustSmoke + BaseExhaustID + i. For example, exhaust 0 gets 3 + 10 + 0 = 13
		// and exhaust 2 gets 15, which keeps them clear of the collision IDs 0 to 2.
		return GetID((EffectType)((int)EffectType.ExhaustSmoke + (BaseExhaustID + i)));
	}

	protected EffectType GetEffectType(int id)
	{
		// This is a plain cast with no range check, so IDs built by GetExhaustSmokeID come back as
		// enum values that match no named member.
		return (EffectType)id;
	}

	protected int GetID(EffectType effectType)
	{
		return (int)effectType;
	}
}
