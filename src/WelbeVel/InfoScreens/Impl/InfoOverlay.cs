/*
 * Shows one info screen as an overlay that is both a state machine and a state of
 * InfoScreenManager. Awake wraps the screen in a hide state added first and a show state added
 * second, matching HideValue and ShowValue. Each enable registers the overlay as the manager's
 * current state after two end-of-frame waits, then matches the manager's showing flag. Enter and
 * Exit let the manager show and hide it.
 */
using System.Collections;

namespace WelbeVel.InfoScreens.Impl
{
    using UnityEngine;
    using Api;
    using States.Api;
    using States.Impl;
    using States.Impl.Unity;
    using WelbeVel.Analytics;

    public class InfoOverlay : StateMachineBase, IShowable, IState
    {
        public const int HideValue = 0;
        public const int ShowValue = 1;

        public InfoScreen Screen;

        public string AnalyticsScreenID;

        protected bool _isShowing;
        protected IScreen _screen;

        public bool IsShowing
        {
            get { return _isShowing; }
        }

        protected virtual void Awake()
        {
            if (Screen == null)
            {
                throw new System.NullReferenceException("Screen");
            }

            _screen = Screen.GetComponent<IScreen>();

            var hide = new HideState(_screen);
            var show = new ShowState(_screen);

            AddState(hide);
            AddState(show);
        }

        protected virtual void OnEnable()
        {
            // Started by method name, so renaming DelayCall breaks this call.
            StartCoroutine("DelayCall");
        }

        /// <summary>
        /// An overlay that is disabled while showing switches to its hide state.
        /// </summary>
        protected virtual void OnDisable()
        {
            if (_isShowing)
            {
                Hide();
            }
        }

        IEnumerator DelayCall()
        {
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();

            DelayedCall();
        }
        

        protected virtual void DelayedCall()
        {
            InfoScreenManager.Instance.SetCurrentState(this);

            if (InfoScreenManager.Instance.IsShowing)
            {
                if (!_isShowing)
                {
                    Show();
                }
            }
            else
            {
                if (_isShowing)
                {
                    Hide();
                }
            }
        }

        public virtual void Hide()
        {
            _isShowing = false;

            SwitchState(HideValue);
        }

        /// <summary>
        /// An analytics screen event is sent on every Show when AnalyticsScreenID is set.
        /// </summary>
        public virtual void Show()
        {
            _isShowing = true;

            SwitchState(ShowValue);

            if (!string.IsNullOrEmpty(AnalyticsScreenID))
            {
                AnalyticsManager.CreateScreen(AnalyticsScreenID);
            }
        }
        
        public virtual void Enter()
        {
            Show();
        }

        
        public virtual void Execute()
        {
            
        }

        public virtual void Exit()
        {
            Hide();
        }
    }
}
