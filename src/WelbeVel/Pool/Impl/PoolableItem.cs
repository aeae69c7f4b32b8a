/*
 * Base component for pooled objects, tracking whether the object is enabled, alive and returned
 * automatically. Enable activates the GameObject. Ready marks the item done, pushes it back to its
 * pool when automatic, and then notifies OnReady subscribers.
 */
using System;
using UnityEngine;
using WelbeVel.Pool.Api;

namespace WelbeVel.Pool.Impl
{
	public class PoolableItem : MonoBehaviour, IPoolableItem
	{
		public event Action OnReady;

		protected IPool _pool;

		protected bool _isAutomatic;
		protected bool _isEnabled;
		protected bool _isAlive;

		public GameObject GameObject
		{
			get { return gameObject; }
		}

		public Transform Transform
		{
			get { return transform; }
		}

		public bool IsAlive
		{
			get { return _isAlive; }
		}

		public IPool Pool
		{
			get { return _pool; }
		}

		public bool IsAutomatic
		{
			get { return _isAutomatic; }
		}

		public bool IsEnabled
		{
			get { return _isEnabled; }
		}


		public virtual void SetAutomaticState(bool state, IPool pool)
		{
			_isAutomatic = state;
			_pool = pool;
		}

		public virtual void ResetState()
		{
			// Only the pool reference is cleared; _isAutomatic keeps its previous value.
			_pool = null;
		}

		public virtual void Enable()
		{
			gameObject.SetActive(true);
			_isEnabled = true;
		}

		public virtual void Disable()
		{
			// This deactivates the GameObject but leaves _isEnabled unchanged. Only Ready clears
			// that flag.
			gameObject.SetActive(false);
		}

		/* Called when a container needs to become disabled and readded to the pool queue */
		public virtual void Ready()
		{
			_isEnabled = false;

			// The item goes back to the pool before OnReady fires, so subscribers see it already
			// returned.
			if (_isAutomatic && _pool != null)
			{
				_pool.Push(this);
			}

			if (OnReady != null)
			{
				OnReady();
			}
		}
	}
}
