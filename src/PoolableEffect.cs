/*
 * A pooled item that wraps a ParticleSystem. It plays, pauses and stops the system, optionally
 * together with its children, and returns itself to the pool once its particles have died out.
 */
using UnityEngine;
using WelbeVel.Effects.Api;
using WelbeVel.Pool.Impl;

public class PoolableEffect : PoolableItem, IEffect
{
	[SerializeField]
	private ParticleSystem _particleSystem;

	[SerializeField]
	private bool _withChildren;

	private void Awake()
	{
		// Both Awake and OnEnable try to resolve the system, because an inspector reference takes
		// precedence and only a missing one is looked up among the children.
		GetParticleSystem();
	}

	private void OnEnable()
	{
		GetParticleSystem();
	}

	public void Pause()
	{
		if (_particleSystem != null)
		{
			_particleSystem.Pause(_withChildren);
		}
	}

	public void Play()
	{
		if (_particleSystem != null)
		{
			_particleSystem.Play(_withChildren);
		}
	}

	public void Stop()
	{
		if (_particleSystem != null)
		{
			_particleSystem.Stop(_withChildren);
		}
	}

	private void GetParticleSystem()
	{
		if (_particleSystem == null)
		{
			_particleSystem = GetComponentInChildren<ParticleSystem>();
		}
	}

	private void Update()
	{
		if (!_isEnabled || _particleSystem == null)
		{
			return;
		}

		// Polling happens only while the item is enabled. Ready clears _isEnabled, so once the
		// particles have died this check stops running until the pool enables the item again.
		_isAlive = _particleSystem.IsAlive(_withChildren);

		if (!_isAlive)
		{
			Ready();
		}
	}

	public override void ResetState()
	{
		base.ResetState();
	}
}
