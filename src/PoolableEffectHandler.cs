/*
 * Plays a pooled particle effect once per Play call and keeps every spawned instance in a FIFO
 * queue. Instantiation must run first: it creates the queue and fills the pool from the prefab.
 * Each Play pops a fresh item, positions it and starts it, and also replays the effects that are
 * already queued. When an item reports ready, the oldest queued container is removed.
 */
using System.Collections.Generic;
using UnityEngine;
using WelbeVel.Effects.Api;
using WelbeVel.Effects.Impl;
using WelbeVel.Pool.Api;
using WelbeVel.Pool.Impl;

public class PoolableEffectHandler : EffectHandlerBase
{
	public class Container
	{
		public IPoolableItem PoolableItem;
		public IEffect Effect;
	}

	[SerializeField]
	private PoolBase _pool;

	[SerializeField]
	private PoolableEffect _prefab;

	[SerializeField]
	private int _capacity;

	[SerializeField]
	private bool _resizable;

	private Queue<Container> _queue;

	private bool _isPlaying;

	public override int ID
	{
		get { return _id; }
	}

	public override bool IsPlaying
	{
		get
		{
			bool isPlaying = false;

			// Only the oldest queued effect is checked, so the result reflects the head of the
			// queue rather than every instance.
			if (_queue.Count > 0)
			{
				isPlaying = _queue.Peek().Effect.IsAlive;
			}

			return isPlaying;
		}
	}

	public override int CountAlive
	{
		get
		{
			int count = 0;
			if (_queue != null)
			{
				foreach (Container container in _queue)
				{
					if (container.Effect.IsAlive)
					{
						count++;
					}
				}
			}

			return count;
		}
	}

	public override void Instantiation(int id)
	{
		_id = id;
		_queue = new Queue<Container>();
		_pool.Instantiation(_prefab, _capacity, _resizable);
	}

	public override void Play()
	{
		Play(Vector3.zero, Quaternion.identity);
	}

	public override void Play(Vector3 position)
	{
		Play(position, Quaternion.identity);
	}

	public override void Play(Vector3 position, Quaternion rotation)
	{
		// Effects that are still queued are restarted before the new instance is added.
		if (_queue.Count > 0)
		{
			foreach (Container container in _queue)
			{
				if (container.Effect != null)
				{
					container.Effect.Play();
				}
			}
		}

		Container container2 = new Container();

		// The item is requested with handleAutomatic set to true. Its OnReady event is what later
		// removes its container from the queue.
		container2.PoolableItem = _pool.Pop(true);
		container2.PoolableItem.OnReady += Effect_OnReady;
		container2.Effect = container2.PoolableItem.GameObject.GetComponent<IEffect>();

		if (container2.Effect != null)
		{
			container2.Effect.Transform.position = position;
			container2.Effect.Transform.rotation = rotation;

			container2.Effect.Play();
		}
		
		_queue.Enqueue(container2);
	}

	public override void Pause()
	{
		foreach (Container container in _queue)
		{
			if (container.Effect != null)
			{
				container.Effect.Pause();
			}
		}
	}

	public override void Stop()
	{
		foreach (Container container in _queue)
		{
			if (container.Effect != null)
			{
				container.Effect.Stop();
			}
		}
	}

	private void Effect_OnReady()
	{
		// The head of the queue is removed no matter which item raised the event, so this relies
		// on effects finishing in the order they were started.
		Container container = _queue.Peek();
		container.PoolableItem.OnReady -= Effect_OnReady;
		_queue.Dequeue();
	}
}
