/*
 * Shows an overlay with several pages, one at a time, paged with Next and Prev. Awake adds four
 * states in order: overlay hide, overlay show, page hide and page show, matching the constants.
 * The page states are a single pair that SetScreen retargets at the current page. Enabling
 * registers the component with InfoScreenManager after half a second, and the manager's Enter and
 * Exit calls show and hide it.
 */
namespace WelbeVel.InfoScreens.Impl
{
    using UnityEngine;
    using Api;
    using States.Api;
    using States.Impl;
    using States.Impl.Unity;

    public class InfoOverlayMultipleScreens : StateMachineBase, IShowable, IState, INext, IPrev
    {
        public const int HideOverlay = 0;
        public const int ShowOverlay = 1;
        public const int HideScreen = 2;
        public const int ShowScreen = 3;

        public InfoScreen   OverlayScreen;
        public InfoScreen[] Screens;

        protected int _index;
        protected bool _isShowing;

        protected IScreen[] _screens;
        protected IScreen _currentScreen;
        protected IScreen _overlayScreen;

        protected HideState _hideState;
        protected ShowState _showState;

        public bool IsShowing
        {
            get { return _isShowing; }
        }

        protected virtual void Awake()
        {
            if (OverlayScreen == null)
            {
                throw new System.NullReferenceException("OverlayScreen");
            }

            _overlayScreen = OverlayScreen.GetComponent<IScreen>();

            if (Screens == null)
            {
                throw new System.NullReferenceException("Screens");
            }

            if (Screens.Length == 0)
            {
                throw new System.IndexOutOfRangeException("Screens");
            }

            // Entries that are null or have no IScreen stay null in _screens; a HideState over
            // such a page does nothing.
            _screens = new IScreen[Screens.Length];
            for (int iii = 0; iii < Screens.Length; iii++)
            {
                var screen = Screens[iii];
                if (screen != null)
                {
                    var common = screen.GetComponent<IScreen>();
                    if (common != null)
                    {
                        _screens[iii] = common;
                    }
                }
            }

            var hideOverlay = new HideState(_overlayScreen);
            var showOverlay = new ShowState(_overlayScreen);

            // _index is still 0 here, so both page states start on the first page.
            _hideState = new HideState(_screens[_index]);
            _showState = new ShowState(_screens[_index]);

            AddState(hideOverlay);
            AddState(showOverlay);
            AddState(_hideState);
            AddState(_showState);
        }

        protected virtual void OnEnable()
        {
            // Invoke calls the method by name, so DelayedCall must keep its name.
            Invoke("DelayedCall", 0.5f);
        }

        protected void DelayedCall()
        {
            InfoScreenManager.Instance.SetCurrentState(this);
        }

        protected void KeepInBounds()
        {
            _index = Mathf.Clamp(_index, 0, Screens.Length - 1);
        }

        /// <summary>
        /// Hides the page the states still point at, then retargets both states to _screens[_index]
        /// and shows that page. This order hides the old page before the new one appears.
        /// </summary>
        protected void SwitchScreen()
        {
            SwitchState(HideScreen);
            _currentScreen = _screens[_index];
            _hideState.SetScreen(_currentScreen);
            _showState.SetScreen(_currentScreen);
            SwitchState(ShowScreen);
        }

        public virtual void Hide()
        {
            _isShowing = false;

            SwitchState(_hideState);
            SwitchState(HideOverlay);
        }

        /// <summary>
        /// Every Show restarts from the first page.
        /// </summary>
        public virtual void Show()
        {
            _isShowing = true;
            _index = 0;
            SwitchScreen();

            SwitchState(ShowOverlay);
            SwitchState(_showState);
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

        /// <summary>
        /// Clamped rather than wrapped: with three pages at index 2, Next stays on 2 and shows it
        /// again.
        /// </summary>
        public virtual void Next()
        {
            _index++;

            KeepInBounds();

            SwitchScreen();
        }
        
        public virtual void Prev()
        {
            _index--;

            KeepInBounds();

            SwitchScreen();
        }
    }
}
