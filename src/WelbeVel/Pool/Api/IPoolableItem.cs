using System;
using UnityEngine;

namespace WelbeVel.Pool.Api
{
    public interface IPoolableItem
    {
        /// <summary>
        /// Raised when the item has finished and may go back to its pool.
        /// </summary>
        event Action OnReady;

        GameObject GameObject { get; }

        void SetAutomaticState(bool state, IPool pool);
        void ResetState();
        void Enable();
        void Disable();
    }
}
