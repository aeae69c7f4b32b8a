using System.Collections.Generic;
using UnityEngine;
using WelbeVel.States.Api;

namespace WelbeVel.States.Impl.Unity
{
    /// <summary>
    /// Component running one current state out of the states added to it, indexed in the order
    /// they were added.
    /// </summary>
    public class StateMachineBase : MonoBehaviour
    {
        protected List<IState> _states = new List<IState>();

        protected IState _currentState;

        /// <summary>
        /// False once the current state has been left by switching to null; it stays stored so a
        /// later SwitchState(_currentState) can enter it again.
        /// </summary>
        protected bool _isInState;

        public void AddState(IState state)
        {
            _states.Add(state);
        }

        public void SwitchState(int index)
        {
            SwitchState(_states[index]);
        }

        /// <summary>
        /// Exits the current state and enters the given one; null only exits the current state.
        /// </summary>
        public void SwitchState(IState state)
        {
            if (_isInState && _currentState != null)
            {
                _currentState.Exit();
            }

            _isInState = false;

            if (state == null)
            {
                return;
            }

            _currentState = state;
            _isInState = true;
            _currentState.Enter();
        }

        protected virtual void Update()
        {
            if (_isInState && _currentState != null)
            {
                _currentState.Execute();
            }
        }
    }
}
