/*
 * Keeps one global manager that shows or hides whichever overlay registered last as its current
 * state: Show switches to that state and Hide switches to none.
 */
namespace WelbeVel.InfoScreens.Impl
{
    using UnityEngine;
    using Api;
    using States.Api;
    using States.Impl;
    using States.Impl.Unity;

    public class InfoScreenManager : StateMachineBase, IShowable
    {
        // Member fields

        protected bool _isShowing;

        // Member properties

        private static InfoScreenManager _instance;
        public static InfoScreenManager Instance
        {
            get { return _instance; }
        }

        public bool IsShowing
        {
            get { return _isShowing; }
        }

        /// <summary>
        /// A later instance destroys its own GameObject, so the first one stays in Instance.
        /// </summary>
        protected virtual void Awake()
        {
            if (_instance != null)
            {
                Destroy(gameObject);
                return;
            }

            _instance = this;
        }

        public void Toggle()
        {
            if (!_isShowing)
            {
                Show();
            }
            else
            {
                Hide();
            }
        }

        public virtual void Show()
        {
            _isShowing = true;

            SwitchState(_currentState);
        }

        public virtual void Hide()
        {
            _isShowing = false;

            SwitchState((IState)null);
        }
        
        /// <summary>
        /// Only stores the state; it is switched to on the next Show, and a registering InfoOverlay
        /// shows itself when the manager is already showing.
        /// </summary>
        public virtual void SetCurrentState(IState state)
        {
            _currentState = state;
        }
    }
}
