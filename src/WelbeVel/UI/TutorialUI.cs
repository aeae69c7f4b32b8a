/*
 * A switch menu that plays as a one-time tutorial: on the first enable it opens at page 0, and
 * after that it stays hidden until ShowTutorial(true) is called. Whether it has been seen is kept
 * in SecurePlayerPrefs under the object's name plus "_TutorialUI", so objects that share a name
 * share the flag. Next walks through the pages and closes after the last one, and the cancel
 * buttons close it at once.
 */
using UnityEngine;
using UnityEngine.Events;
using WelbeVel.Analytics;

namespace WelbeVel.UI
{
    public class TutorialUI : UISwitchMenu
    {
        [Header("Tutorial")]
        public UIButton[] CancelButtons;
        protected bool _unlocked;
        public bool Active { get; protected set; }
        protected override void Awake()
        {
            RegisterButtons();

            _unlocked = SecurePlayerPrefs.GetInt(this.gameObject.name + "_TutorialUI", 0) == 1;
            if (!_unlocked)
            {
                SetButtonStateToAll(ButtonState.HideButton, false);
                DisableAllMenus();
            }
        }

        protected virtual void OnEnable()
        {
            foreach (UIButton but in CancelButtons)
            {
                if (but != null)
                    but.onClick.AddListener(OnClick);
            }
            ShowTutorial(!_unlocked);
        }

        protected virtual void OnDisable()
        {
            foreach (UIButton but in CancelButtons)
            {
                if (but != null)
                    but.onClick.RemoveListener(OnClick);
            }
        }

        public void ShowTutorial(bool enable)
        {
			// The seen flag and the analytics screen are written the first time the tutorial is
			// shown, not when the last page is passed.
			if (!_unlocked && enable)
			{
				SecurePlayerPrefs.SetInt(this.gameObject.name + "_TutorialUI", 1);
				_unlocked = true;
				AnalyticsManager.CreateScreen(this.gameObject.name + " Tutorial finish");
			}
			if (enable)
                SetButtonStateToAll(ButtonState.HideButton, true);
            else
                SetButtonStateToAll(ButtonState.HideButton, false);

            if (enable)
                SetSelection(0);
            else
                DisableAllMenus();

            Active = enable;
        }

        protected virtual void OnClick()
        {
            ShowTutorial(false);
        }

        public override void Next()
        {
            // With MaxSelection 3, Next on page 2 closes the tutorial instead of selecting page 3.
            if (selectedIndex + 1 < MaxSelection)
                SetSelection(selectedIndex + 1);
            else
                ShowTutorial(false);
        }

        public override void Previous()
        {
            if (selectedIndex - 1 >= 0)
                SetSelection(selectedIndex - 1);
        }
    }
}
