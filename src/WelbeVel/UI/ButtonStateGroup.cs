/*
 * Shows at most one of three UIButton variants according to a State value, and forwards clicks
 * from the active or selected variant to a single OnClick event. The state can be set in the
 * inspector and applied in Awake, or changed later through ButtonState or SetState. SetText writes
 * the same label into whichever variants are assigned.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace WelbeVel.UI
{
    public class ButtonStateGroup : MonoBehaviour
    {
        [SerializeField]
        protected State _buttonState = State.NA;
        public State ButtonState
        {
            set
            {
                _buttonState = value;
                SetState(_buttonState);
            }
            get { return _buttonState; }
        }

        [Space]
        public UIButton ActiveButton;
        public UIButton InActiveButton;
        public UIButton SelectedButton;

        [Header("Events")]
        public UnityEvent OnClick;

        protected virtual void Awake()
        {
            SetState(_buttonState);
        }

        public virtual void SetState(State buttonState)
        {
            // if empty skip this.
            if (buttonState == State.NA)
                return;

            _buttonState = buttonState;

			SetButtonActive(ActiveButton, buttonState == State.Active, true);
			// The inactive variant gets no click listener, so clicking it never raises OnClick.
			SetButtonActive(InActiveButton, buttonState == State.InActive);
			SetButtonActive(SelectedButton, buttonState == State.Selected, true);
        }

        public void SetText(string text)
        {
            if (ActiveButton != null)
                ActiveButton.Text.text = text;

            if (InActiveButton != null)
                InActiveButton.Text.text = text;

            if (SelectedButton != null)
                SelectedButton.Text.text = text;
        }

        /// <summary>
        /// Missing variants are skipped, and when useEvent is true, hiding a variant also detaches
        /// its listener.
        /// </summary>
        protected virtual void SetButtonActive(UIButton button, bool value, bool useEvent = false)
        {
            if (button == null)
                return;
			
			button.gameObject.SetActive(value);

            if (useEvent)
            {
                // An existing listener is removed before each activation adds one, so a click
                // raises OnClick once.
                if (value)
                {
                    button.onClick.RemoveListener(OnButtonClick);
                    button.onClick.AddListener(OnButtonClick);
                }
                else
                    button.onClick.RemoveListener(OnButtonClick);
            }
        }

        protected virtual void OnButtonClick()
        {
            if (OnClick != null)
                OnClick.Invoke();
        }
    }
}
