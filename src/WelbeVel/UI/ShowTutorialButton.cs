/*
 * Keeps a button in step with whether the current menu carries a TutorialUI, and uses clicks to
 * start that tutorial or advance it a page. It subscribes to MenuManager menu changes while
 * enabled, so MenuManager.Instance must exist by then.
 */
using UnityEngine;

namespace WelbeVel.UI
{
    [RequireComponent(typeof(UIButton))]
    public class ShowTutorialButton : MonoBehaviour
    {
        protected UIButton _UIButton;
        public ButtonState ActiveState = ButtonState.DisableButton;
        protected TutorialUI _currentTutorialUI;

        protected virtual void Awake()
        {
            _UIButton = GetComponent<UIButton>();
        }

        protected virtual void OnEnable()
        {
            _UIButton.onClick.AddListener(OnClick);
            MenuManager.Instance.OnMenuChanged += OnMenuChanged;
        }

        protected virtual void OnDisable()
        {
            _UIButton.onClick.RemoveListener(OnClick);
            MenuManager.Instance.OnMenuChanged -= OnMenuChanged;
        }

        protected void OnMenuChanged(MenuInfo MenuInfo)
        {
            // A null MenuInfo keeps the previously found tutorial and only reapplies the button
            // state.
            if (MenuInfo != null)
            {
                _currentTutorialUI = MenuInfo.MenuRect.GetComponent<TutorialUI>();
            }
            // ActiveState picks which aspect the availability drives, e.g. DisableButton makes the
            // button non-interactable.
            _UIButton.SetButtonState(ActiveState, _currentTutorialUI != null);
        }

        protected virtual void OnClick()
        {
            if (_currentTutorialUI != null)
            {
                if (_currentTutorialUI.Active)
                    _currentTutorialUI.Next();
                else
                    _currentTutorialUI.ShowTutorial(true);
                return;
            }
        }
    }
}
