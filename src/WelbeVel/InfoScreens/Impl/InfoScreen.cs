/*
 * A screen shown and hidden by activating or deactivating its GameObject; IsShowing records the
 * last call rather than reading the object's active state.
 */
namespace WelbeVel.InfoScreens.Impl
{
    using UnityEngine;
    using Api;

    public class InfoScreen : MonoBehaviour, IScreen
    {
        protected bool _isShowing;

        public bool IsShowing
        {
            get { return _isShowing; }
        }

        public virtual void Hide()
        {
            _isShowing = false;
            gameObject.SetActive(false);
        }

        public virtual void Show()
        {
            _isShowing = true;
            gameObject.SetActive(true);
        }
    }
}
