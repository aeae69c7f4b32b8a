/*
 * Routes effect commands by integer id to registered EffectHandlerBase components. Add fills the
 * dictionary, and each query or Play, Pause or Stop looks the id up through Get. An id with no
 * handler makes the call do nothing or return 0 or false. Instantiation only switches whether a
 * missing id is logged.
 */
using System.Collections.Generic;
using UnityEngine;

namespace WelbeVel.Effects.Impl
{
    /// <summary>
    /// Effect handlers keyed by id; an id with no handler counts as not playing and plays nothing.
    /// </summary>
    public class EffectHandlerCollection : MonoBehaviour
    {
        protected Dictionary<int, EffectHandlerBase> _handlers = new Dictionary<int, EffectHandlerBase>();

        /// <summary>
        /// Off by default, so an unknown id passes silently until Instantiation(true) is called.
        /// </summary>
        protected bool _isDebugging;

        public void Instantiation(bool debugState)
        {
            _isDebugging = debugState;
        }

        /// <summary>
        /// A handler added under an id already in use replaces the earlier one.
        /// </summary>
        public void Add(int id, EffectHandlerBase effectHandler)
        {
            // There is no null check, so a null handler can be stored; Get then returns it and
            // every caller treats it like a missing id.
            _handlers[id] = effectHandler;
        }

        public int CountAlive(int id)
        {
            EffectHandlerBase handler = Get(id);
            // A missing handler counts as zero alive. For example, CountAlive(7) with nothing
            // under 7 returns 0.
            return handler != null ? handler.CountAlive : 0;
        }

        public bool IsPlaying(int id)
        {
            EffectHandlerBase handler = Get(id);
            return handler != null && handler.IsPlaying;
        }

        public void Play(int id)
        {
            EffectHandlerBase handler = Get(id);
            if (handler != null)
            {
                handler.Play();
            }
        }

        public void Play(int id, Vector3 position)
        {
            EffectHandlerBase handler = Get(id);
            if (handler != null)
            {
                handler.Play(position);
            }
        }

        public void Play(int id, Vector3 position, Quaternion rotation)
        {
            EffectHandlerBase handler = Get(id);
            if (handler != null)
            {
                handler.Play(position, rotation);
            }
        }

        public void Pause(int id)
        {
            EffectHandlerBase handler = Get(id);
            if (handler != null)
            {
                handler.Pause();
            }
        }

        public void Stop(int id)
        {
            EffectHandlerBase handler = Get(id);
            if (handler != null)
            {
                handler.Stop();
            }
        }

        protected EffectHandlerBase Get(int id)
        {
            EffectHandlerBase handler;
            // The log fires only when the lookup misses and debugging is on. On a miss,
            // TryGetValue leaves handler null, which every caller checks.
            if (!_handlers.TryGetValue(id, out handler) && _isDebugging)
            {
                Debug.Log(string.Format("<color=blue>{0}</color> - <b>No effect handler with id {1}</b>", this, id));
            }

            return handler;
        }
    }
}
