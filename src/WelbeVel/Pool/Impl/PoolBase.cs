/*
 * Abstract base for object pools. It declares the Instantiation, Pop, Push and Clean operations
 * that subclasses implement, and provides protected helpers that raise the lifecycle events and
 * write debug logs. Clean runs automatically when the component is destroyed. Subclasses are
 * expected to call Instantiated, Popped, Pushed and Cleaned at the matching points so that
 * listeners are notified.
 */
using UnityEngine;
using WelbeVel.Pool.Api;

namespace WelbeVel.Pool.Impl
{
	public abstract class PoolBase : MonoBehaviour, IPool
	{
		public OnInstantiatedEvent OnInstantiatedEvent;
		public OnCleanedEvent OnCleanedEvent;
		public OnPoppedEvent OnPoppedEvent;
		public OnPushedEvent OnPushedEvent;
		public OnDebugStateChangedEvent OnDebugStateChangedEvent;

		protected bool _isDebugging;

		public abstract int Count { get; }
		public abstract int AliveCount { get; }

		public abstract void Instantiation(IPoolableItem prefab, int capacity, bool resizable);

		public abstract void Instantiation(IPoolableItem prefab, int capacity, bool resizable, bool debugState);

		public abstract void Instantiation(IPoolableItem prefab, int capacity, bool resizable, bool usePoolAsParent, bool debugState);

		/// <summary>
		/// The new debug state is applied before the event fires, so listeners reading the pool see
		/// the updated value.
		/// </summary>
		public void SetDebug(bool debugState)
		{
			_isDebugging = debugState;
			DebugStateChanged(_isDebugging);
		}

		public abstract IPoolableItem Pop();

		public abstract IPoolableItem Pop(bool handleAutomatic);

		/// <summary>
		/// The positioned Pop overloads return null unless a subclass overrides them. Callers of an
		/// unknown pool should use Pop() or Pop(bool).
		/// </summary>
		public virtual IPoolableItem Pop(Vector3 position)
		{
			return null;
		}

		public virtual IPoolableItem Pop(Vector3 position, bool handleAutomatic)
		{
			return null;
		}

		public virtual IPoolableItem Pop(Vector3 position, Quaternion rotation)
		{
			return null;
		}

		public virtual IPoolableItem Pop(Vector3 position, Quaternion rotation, bool handleAutomatic)
		{
			return null;
		}

		public abstract void Push(IPoolableItem item);

		protected void DebugLog(string message)
		{
			if (_isDebugging)
			{
				Debug.Log(string.Format("<color=green>{0}</color> - <b>{1}</b>", this, message));
			}
		}

		/// <summary>
		/// This stands in for a missing prefab by creating a new empty GameObject that carries only
		/// a plain PoolableItem.
		/// </summary>
		protected IPoolableItem HandleNullPrefab()
		{
			return new GameObject().AddComponent<PoolableItem>();
		}

		/// <summary>
		/// Called on OnDestroy
		/// </summary>
		protected abstract void Clean();

		protected abstract IPoolableItem ReturnNewItem();

		/// <summary>
		/// Subclasses that override OnDestroy must call the base method, or Clean will not run.
		/// </summary>
		protected virtual void OnDestroy()
		{
			Clean();
		}

		#region Events

		/// <summary>
		/// Each event helper checks for subscribers first, so raising an event with no listeners
		/// does nothing.
		/// </summary>
		protected virtual void Instantiated()
		{
			if (OnInstantiatedEvent != null)
			{
				OnInstantiatedEvent();
			}
		}

		protected virtual void Cleaned()
		{
			if (OnCleanedEvent != null)
			{
				OnCleanedEvent();
			}
		}

		protected virtual void Popped(IPoolableItem poolableItem)
		{
			if (OnPoppedEvent != null)
			{
				OnPoppedEvent(poolableItem);
			}
		}

		protected virtual void Pushed(IPoolableItem poolableItem)
		{
			if (OnPushedEvent != null)
			{
				OnPushedEvent(poolableItem);
			}
		}

		protected virtual void DebugStateChanged(bool state)
		{
			if (OnDebugStateChangedEvent != null)
			{
				OnDebugStateChangedEvent(state);
			}
		}

		#endregion
	}
}
