/*
 * Keeps every copy it makes in _items and the disabled, ready ones in _waiting, so AliveCount is
 * the count in use. Instantiation must run first to store the prefab and settings and make
 * capacity copies. Pop enables the oldest waiting copy; Push resets, disables and requeues one;
 * Clean destroys all copies.
 */
using System.Collections.Generic;
using UnityEngine;
using WelbeVel.Pool.Api;

namespace WelbeVel.Pool.Impl
{
	/// <summary>
	/// Pool of disabled copies of a prefab waiting in a queue; Pop hands out the oldest, and a
	/// resizable pool makes a new copy when the queue is empty (otherwise Pop gives null).
	/// </summary>
	public class QueuePool : PoolBase
	{
		protected IPoolableItem _prefab;
		protected bool _resizable;
		protected bool _usePoolAsParent;
		protected Queue<IPoolableItem> _waiting = new Queue<IPoolableItem>();
		protected List<IPoolableItem> _items = new List<IPoolableItem>();

		public override int Count
		{
			get { return _items.Count; }
		}

		public override int AliveCount
		{
			get { return _items.Count - _waiting.Count; }
		}

		public override void Instantiation(IPoolableItem prefab, int capacity, bool resizable)
		{
			// The shorter overloads set usePoolAsParent to true; this one also keeps the current
			// debug state.
			Instantiation(prefab, capacity, resizable, true, _isDebugging);
		}

		public override void Instantiation(IPoolableItem prefab, int capacity, bool resizable, bool debugState)
		{
			Instantiation(prefab, capacity, resizable, true, debugState);
		}

		public override void Instantiation(IPoolableItem prefab, int capacity, bool resizable, bool usePoolAsParent, bool debugState)
		{
			_prefab = prefab;
			_resizable = resizable;
			_usePoolAsParent = usePoolAsParent;
			_isDebugging = debugState;
			for (int i = 0; i < capacity; i++)
			{
				_waiting.Enqueue(ReturnNewItem());
			}
			Instantiated();
		}

		public override IPoolableItem Pop()
		{
			return Pop(false);
		}

		public override IPoolableItem Pop(bool handleAutomatic)
		{
			if (_waiting.Count == 0)
			{
				if (!_resizable)
				{
					DebugLog("Pool is empty");
					return null;
				}
				// A resizable pool grows by one copy on each empty Pop, so with capacity 2 and
				// nothing pushed back, the third Pop makes a third copy.
				_waiting.Enqueue(ReturnNewItem());
			}

			IPoolableItem item = _waiting.Dequeue();
			item.SetAutomaticState(handleAutomatic, this);
			item.Enable();
			Popped(item);
			return item;
		}

		public override void Push(IPoolableItem item)
		{
			// The item is reset before it is disabled and goes to the back of the queue, so older
			// waiting copies are handed out first.
			item.ResetState();
			item.Disable();
			_waiting.Enqueue(item);
			Pushed(item);
		}

		protected override void Clean()
		{
			foreach (IPoolableItem item in _items)
			{
				if (item.GameObject != null)
				{
					Destroy(item.GameObject);
				}
			}
			_items.Clear();
			_waiting.Clear();
			Cleaned();
		}

		protected override IPoolableItem ReturnNewItem()
		{
			// With no prefab, HandleNullPrefab supplies the item; copies become children of the
			// pool only when usePoolAsParent is set.
			IPoolableItem item = _prefab == null ? HandleNullPrefab()
				: Instantiate(_prefab.GameObject, _usePoolAsParent ? transform : null).GetComponent<IPoolableItem>();
			item.Disable();
			_items.Add(item);
			return item;
		}
	}
}
