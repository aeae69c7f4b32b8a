/*
 * Keeps one selected index over a set of UIButton components. Clicking a button, Next or Previous
 * leads to SetSelection, which stores the index and sets ButtonActiveState on each button, true
 * only for the selected one unless InvertButtonActiveState flips it. Index -1 means nothing is
 * selected. When CanLoop is off, the Next and Previous buttons get their state from whether a
 * further step exists.
 */
namespace WelbeVel.UI
{
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.EventSystems;
    using System;

    ///<summary>
    ///Stores buttons and other componets to be automatically activated/deactivated based on the user selected options.
    ///</summary>
    public class UIToggleGroup : MonoBehaviour
    {
        [Header("Buttons")]
        public UIButton[] UIButtons;

        [Header("Settings")]
        [SerializeField]
        protected int selectedIndex;
        public bool AllowSwitchOff;
        public bool CanLoop = true;
        public ButtonState ButtonActiveState = ButtonState.SelectButton;
        [Space]
        public bool InvertButtonActiveState;
        [Space]
        public UIButton NextButton;
        public ButtonState NextType = ButtonState.DisableButton;
        public UIButton PreviousButton;
        public ButtonState PreviousType = ButtonState.DisableButton;

        public Action<int> OnSelected;

        /// <summary>
        /// Sets the index of which button is active.
        /// </summary>
        public virtual int SelectedIndex {
            set {
                // Only reselects on change; call SetSelection directly to reapply the same index.
                if (SelectedIndex != value)
                    SetSelection(value);
            }
            get {
                return selectedIndex;
            }
        }
        [HideInInspector]
        public UIButton SelectedButton;

        protected virtual int MaxSelection
        {
            get
            {
                return UIButtons != null ? UIButtons.Length : 0;
            }
        }
        // Use this for initialization
        protected virtual void Awake()
        {
            // Listeners are registered before the serialized selectedIndex is applied, so the
            // buttons start out matching it.
            RegisterButtons();
            SetSelection(SelectedIndex);
        }

        protected void RegisterButtons()
        {
            if (UIButtons != null)
            {
                for (int i = 0; i < UIButtons.Length; i++)
                {
                    var b = UIButtons[i];
                    if (b == null)
                        continue;
                    b.Toggle = false;
                    // The copy gives each listener its own index; a for loop shares i across
                    // iterations, so without it the lambdas would all see UIButtons.Length.
                    var tempIndex = i;
                    b.onClick.AddListener(() => { ButtonOnClick(tempIndex); });
                }
            }
            if (NextButton != null)
            {
                NextButton.onClick.AddListener(Next);
            }
            if (PreviousButton != null)
            {
                PreviousButton.onClick.AddListener(Previous);
            }
        }

        protected virtual void ButtonOnClick(int index)
        {
            // With AllowSwitchOff, clicking the selected button clears the selection to -1, yet
            // OnSelected still receives the clicked index, e.g. 2.
            SelectedIndex = AllowSwitchOff && selectedIndex == index ? -1 : index;

            if (OnSelected != null)
                OnSelected.Invoke(index);
        }

        /// <summary>
        /// Sets the given button state on all the buttons.
        /// </summary>
        public virtual void SetButtonStateToAll(ButtonState buttonState, bool value)
        {
            foreach (var item in UIButtons)
            {
                if (item != null)
                    item.SetButtonState(buttonState, value);
            }
        }

        public virtual void SetSelection(int index)
        {
            selectedIndex = index;

            if (UIButtons == null)
                return;

            for (int i = 0; i < UIButtons.Length; i++)
            {
                var b = UIButtons[i];
                if (b == null)
                    continue;
                b.SetButtonState(ButtonActiveState, InvertButtonActiveState ? !(i == index) : i == index);
            }
            // SelectedButton is not cleared for -1 or for an index past the buttons, so it keeps
            // the last valid button.
            if (index >= 0 && index < UIButtons.Length)
            {
                SelectedButton = UIButtons[index];
            }
            if (NextButton != null && !CanLoop)
            {
                // Passes true while an index after this one exists, e.g. index 2 of MaxSelection 4
                // gives true and index 3 gives false.
                NextButton.SetButtonState(NextType, index < MaxSelection - 1);

            }
            if (PreviousButton != null && !CanLoop)
            {
                PreviousButton.SetButtonState(PreviousType, index > 0);
            }
        }

        public virtual void Next()
        {
            // From -1 this selects 0; at the last index it wraps to 0 only when CanLoop is set,
            // e.g. index 3 of 4 goes to 0 or stays.
            if (selectedIndex + 1 < MaxSelection)
            {
                SetSelection(selectedIndex + 1);
            }
            else if (CanLoop)
            {
                SetSelection(0);
            }
        }

        public virtual void Previous()
        {

            // At 0 or -1 it wraps to MaxSelection - 1 when CanLoop is set; otherwise nothing
            // changes.
            if (selectedIndex - 1 >= 0)
            {
                SetSelection(selectedIndex - 1);
            }
            else if (CanLoop)
            {
                SetSelection(MaxSelection - 1);
            }
        }
    }
}
