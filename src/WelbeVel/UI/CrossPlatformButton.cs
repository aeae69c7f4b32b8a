/*
 * A uGUI Button that mirrors its pressed state into a CrossPlatformInput virtual button named
 * after buttonInput. It tints every Graphic under its target graphic, not just the target itself.
 * Awake registers or reuses the virtual button by that name before base Awake runs. Pointer down
 * and up call Pressed and Released on it unless buttonInput is Null. State transitions take the
 * colour from the ColorBlock and cross-fade each child Graphic; ColorTint is the only transition
 * handled.
 */
using System;
using UnityEngine.UI;
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;
using UnityEngine.EventSystems;

namespace WelbeVel.UI
{
    public class CrossPlatformButton : Button, IPointerDownHandler, IPointerUpHandler
    {
        public ButtonInputs buttonInput;
        private CrossPlatformInputManager.VirtualButton virtualButton;    // A reference to the virtual button which mirrors this button's state

        private Graphic[] m_graphics;

        /// <summary>
        /// Collected once, on first read, from the target graphic's transform and its children
        /// (GetComponentsInChildren includes the object itself), so children added later are not
        /// tinted.
        /// </summary>
        protected Graphic[] Graphics
        {
            get
            {
                if (m_graphics == null)
                {
                    m_graphics = targetGraphic.transform.GetComponentsInChildren<Graphic>();
                }
                return m_graphics;
            }
        }

        /// <summary>
        /// Because lookup is by name, several buttons with the same buttonInput drive one shared
        /// virtual button.
        /// </summary>
        protected override void Awake()
        {
            // add a new virtual button if it doesnt exist already
            if (!CrossPlatformInputManager.ButtonExists(buttonInput.ToString()))
            {
                virtualButton = new CrossPlatformInputManager.VirtualButton(buttonInput.ToString());
                CrossPlatformInputManager.RegisterVirtualButton(virtualButton);
            }
            else
            {
                virtualButton = CrossPlatformInputManager.VirtualButtonReference(buttonInput.ToString());
            }

            base.Awake();
        }


        public override void OnPointerDown(PointerEventData eventData)
        {
            base.OnPointerDown(eventData);

            if (buttonInput != ButtonInputs.Null)
            {
                virtualButton.Pressed();
            }



            CrossPlatformInputManager.SetButtonDown(buttonInput.ToString());
        }

        public override void OnPointerUp(PointerEventData eventData)
        {
            base.OnPointerUp(eventData);

            if (buttonInput != ButtonInputs.Null)
            {
                virtualButton.Released();
            }
        }

        /// <summary>
        /// Any state other than the four named falls back to black. While the object is inactive in
        /// the hierarchy no colour is applied, and any transition other than ColorTint throws
        /// NotSupportedException.
        /// </summary>
        protected override void DoStateTransition(SelectionState state, bool instant)
        {
            Color color;
            switch (state)
            {
                case SelectionState.Normal:
                    color = colors.normalColor;
                    break;
                case SelectionState.Highlighted:
                    color = colors.highlightedColor;
                    break;
                case SelectionState.Pressed:
                    color = colors.pressedColor;
                    break;
                case SelectionState.Disabled:
                    color = colors.disabledColor;
                    break;
                default:
                    color = Color.black;
                    break;
            }

            if (gameObject.activeInHierarchy)
            {
                switch (transition)
                {
                    case Transition.ColorTint:
                        // Color times float scales all four channels, alpha included; e.g.
                        // (0.8,0.8,0.8,1) with multiplier 2 becomes (1.6,1.6,1.6,2).
                        ColorTween(color * colors.colorMultiplier, instant);
                        break;
                    default:
                        throw new System.NotSupportedException();
                }
            }
        }
        private void ColorTween(Color targetColor, bool instant)
        {
            if (targetGraphic == null)
            {
                return;
            }

            //Targets Image depending on how many child prefabs/game objects are in the UI element
            for (int i = 0; i < Graphics.Length; i++)
            {
                // Fades on unscaled time and includes alpha; instant gives a zero duration.
                Graphics[i].CrossFadeColor(targetColor, instant ? 0f : colors.fadeDuration, true, true);
            }
        }

    }
}
