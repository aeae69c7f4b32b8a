/*
 * Base component that routes effect commands by integer ID to an EffectHandlerCollection on the
 * same GameObject. Awake finds that collection, or adds one if there is none, and initializes it
 * with the debug flag. It then calls the virtual Instantiation, where subclasses register their
 * handlers through Add.
 */
using UnityEngine;
using WelbeVel.Effects.Api;
using WelbeVel.Effects.Impl;
using WelbeVel.Pool.Api;
using WelbeVel.Pool.Impl;

public class EffectsHandler : MonoBehaviour
{
	protected EffectHandlerCollection _collection;

	[SerializeField]
	protected bool _isDebugging;

	public EffectHandlerCollection Collection { get { return _collection; } }

	/// <summary>
	/// CountAlive and IsPlaying forward without the null check that Play, Pause and Stop use, so
	/// they rely on Awake having already set _collection.
	/// </summary>
	public int CountAlive(int id)
	{
		return _collection.CountAlive(id);
	}

	public bool IsPlaying(int id)
	{
		return _collection.IsPlaying(id);
	}

	public void Play(int id)
	{
		if (_collection != null)
		{
			_collection.Play(id);
		}
	}

	public void Play(int id, Vector3 position)
	{
		if (_collection != null)
		{
			_collection.Play(id, position);
		}
	}

	public void Play(int id, Vector3 position, Quaternion rotation)
	{
		if (_collection != null)
		{
			_collection.Play(id, position, rotation);
		}
	}

	public void Pause(int id)
	{
		if (_collection != null)
		{
			_collection.Pause(id);
		}
	}

	public void Stop(int id)
	{
		if (_collection != null)
		{
			_collection.Stop(id);
		}
	}

	protected void Awake()
	{
		if (_collection == null)
		{
			_collection = GetComponent<EffectHandlerCollection>();

			if (_collection == null)
			{
				_collection = gameObject.AddComponent<EffectHandlerCollection>();
			}
		}

		// The collection is initialized before the subclass hook runs, so every Add made in
		// Instantiation reaches a prepared collection.
		_collection.Instantiation(_isDebugging);
		Instantiation();
	}

	protected virtual void Instantiation()
	{

	}

	protected void Add(int id, EffectHandlerBase effectHandler)
	{
		if (!CheckCollection())
		{
			return;
		}

		if (effectHandler == null)
		{
			DebugLog("effectHandler is null");
			return;
		}

		// The handler receives its ID before it is registered, so it is already set up by the time
		// the collection can reach it.
		effectHandler.Instantiation(id);
		_collection.Add(id, effectHandler);
	}

	protected void DebugLog(string message)
	{
		if (_isDebugging)
		{
			Debug.Log(string.Format("<color=blue>{0}</color> - <b>{1}</b>", this, message));
		}
	}

	protected bool CheckCollection()
	{
		if (_collection == null)
		{
			DebugLog("EffectHandlerCollection is null, did you linked it in the inspector?");
			return false;
		}

		return true;
	}
}
