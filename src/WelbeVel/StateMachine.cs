using System;
using System.Collections.Generic;
using System.Reflection;

namespace WelbeVel
{
    /// <summary>
    /// Enum-driven state machine that calls the owner's methods named after the state:
    /// Begin_&lt;State&gt; once on entering it and Update_&lt;State&gt; on each Update. Either may be
    /// missing.
    /// </summary>
    public class StateMachine<T> where T : struct
    {
        public T currentState;

        protected readonly object _owner;

        private readonly Dictionary<string, Action> _methods = new Dictionary<string, Action>();

        public StateMachine(object owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// The state is current before Begin_ runs, so a Begin_ that sets another state wins.
        /// </summary>
        public void SetState(T state)
        {
            currentState = state;
            Call("Begin_" + state);
        }

        public void Update()
        {
            Call("Update_" + currentState);
        }

        private void Call(string methodName)
        {
            Action method;
            if (!_methods.TryGetValue(methodName, out method))
            {
                var info = _owner.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                method = info == null ? null : (Action)Delegate.CreateDelegate(typeof(Action), _owner, info);
                _methods[methodName] = method;
            }

            if (method != null)
            {
                method();
            }
        }
    }
}
