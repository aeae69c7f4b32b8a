/*
 * A pointer-driven button that passes each pointer event to its list of ButtonBehaviour components
 * and then raises the matching UnityEvent. Each behaviour opts into events through its
 * advancedSettings flags and receives them even when the button is not interactable; only the
 * button's own events are gated by Interactable. The shared Graphic, Target, Rect and Text
 * references live on the button and are pushed into every behaviour, first in Awake and again
 * whenever a setter gets a different value. Toggle mode makes each click flip Selected.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace WelbeVel.UI
{
    [AddComponentMenu("WelbeVel/UI/Button", 30)]
    [DisallowMultipleComponent]
    public class UIButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] protected bool _interactable = true;
        [SerializeField] protected bool _toggle = false;
        [SerializeField] protected bool _selected = false;
        [SerializeField] protected Graphic _graphic = null;
        [SerializeField] protected Transform _target = null;
        [SerializeField] protected RectTransform rect;
        [SerializeField] protected Text text;

        /// <summary>
        /// Entries may be null, and every loop skips them; the listed components are destroyed
        /// together with the button.
        /// </summary>
        public List<ButtonBehaviour> buttonBehaviours = new List<ButtonBehaviour>();
        public UnityEvent onClick;
        public UnityEvent onDown;
        public UnityEvent onUp;
        public UnityEvent onEnter;
        public UnityEvent onExit;
        public UnityEvent onBeginDrag;
        public UnityEvent onDrag;
        public UnityEvent onEndDrag;

        List<int> derp = new List<int>();

        public bool Interactable
        {
            get { return _interactable; }
            set { SetInteractable(value); }
        }

        public Graphic Graphic
        {
            get { return _graphic; }
            set
            {
                // Only a changed reference is passed on to behaviours, but the field is assigned
                // in either case; the Target, Rect and Text setters work the same way.
                if (_graphic != value)
                {
                    foreach (ButtonBehaviour bb in buttonBehaviours)
                    {
                        if (bb == null)
                            continue;
                        bb.Graphic = value;
                    }
                }
                _graphic = value;
            }
        }

        public Transform Target
        {
            get { return _target; }
            set
            {
                if (_target != value)
                {
                    foreach (ButtonBehaviour bb in buttonBehaviours)
                    {
                        if (bb == null)
                            continue;
                        bb.Target = value;
                    }
                }
                _target = value;
            }
        }

        public RectTransform Rect
        {
            get { return rect; }
            set
            {
                if (rect != value)
                {
                    foreach (ButtonBehaviour bb in buttonBehaviours)
                    {
                        if (bb == null)
                            continue;
                        bb.Rect = value;
                    }
                }
                rect = value;
            }
        }

        public Text Text
        {
            get { return text; }
            set
            {
                if (text != value)
                {
                    foreach (ButtonBehaviour bb in buttonBehaviours)
                    {
                        if (bb == null)
                            continue;
                        bb.Text = value;
                    }
                }
                text = value;
            }
        }

        public bool Selected
        {
            set
            {
                // Behaviours are notified only on an actual change, so setting the same value
                // twice fires OnSelected once.
                if (_selected != value)
                {
                    _selected = value;
                    OnSelected();
                }
            }
            get
            {
                return _selected;
            }
        }

        public bool Toggle
        {
            set { _toggle = value; }
            get { return _toggle; }
        }

        protected virtual void Awake()
        {
            // Target must be set before the Graphic lookups below, because they read from it.
            if (Target == null)
                Target = transform;

            // Graphic target lives on the owning object.
            if (Graphic == null)
                Graphic = Target.GetComponent<Graphic>();

            // default Graphic lives on the current object.
            if (Graphic == null)
                Graphic = GetComponent<Graphic>();

            foreach (ButtonBehaviour bb in buttonBehaviours)
            {
                if (bb == null)
                    continue;
                // A behaviour keeps any button it already references, and Ini runs only after all
                // four shared references are assigned.
                if (bb.UIButton == null)
                    bb.UIButton = this;
                bb.Graphic = _graphic;
                bb.Target = _target;
                bb.Rect = rect;
                bb.Text = text;
                bb.Ini();
            }

            // Forced so that behaviours receive the starting interactable state even though the
            // value has not changed.
            SetInteractable(_interactable, true);
        }

        protected virtual void OnDestroy()
        {
            if (buttonBehaviours == null)
                return;
            // Each non-null behaviour component is destroyed along with the button.
            foreach (ButtonBehaviour bb in buttonBehaviours)
            {
                if (bb != null)
                    Destroy(bb);
            }
        }

        protected virtual void OnSelected()
        {
            foreach (ButtonBehaviour bb in buttonBehaviours)
            {
                if (bb == null)
                    continue;
                bb.OnSelected();
            }
        }

        /// <summary>
        /// C# picks this one-argument overload for SetInteractable(value) and for the Interactable
        /// setter, so those calls never force.
        /// </summary>
        public virtual void SetInteractable(bool value)
        {
            SetInteractable(value, false);
        }

        public virtual void SetInteractable(bool value, bool force = false)
        {
            // Without force, behaviours hear only real transitions.
            if (force || _interactable != value)
            {
                _interactable = value;
                foreach (ButtonBehaviour bb in buttonBehaviours)
                {
                    if (bb == null)
                        continue;
                    // A behaviour without UseInteractable is not told about interactability
                    // changes.
                    if (bb.advancedSettings.UseInteractable)
                        bb.OnInteractable(value);
                }
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // Selection flips before behaviours see the click, and regardless of Interactable, so
            // a toggle changes state even when its onClick is suppressed.
            if (_toggle)
                Selected = !Selected;

            foreach (ButtonBehaviour bb in buttonBehaviours)
            {
                if (bb == null)
                    continue;
                if (bb.advancedSettings.UsePointerClick)
                    bb.OnPointerClick(eventData);
            }
            // onClick is raised only after every opted-in behaviour has handled the click.
            if (onClick != null && Interactable)
                onClick.Invoke();
        }

        /// <summary>
        /// eventData defaults to null so a press can be triggered from code; behaviours then
        /// receive a null argument.
        /// </summary>
        public virtual void OnPointerDown(PointerEventData eventData = null)
        {
            foreach (ButtonBehaviour bb in buttonBehaviours)
            {
                if (bb == null)
                    continue;
                if (bb.advancedSettings.UsePointerDown)
                    bb.OnPointerDown(eventData);
            }
            if (onDown != null && Interactable)
                onDown.Invoke();
        }

        public virtual void OnPointerEnter(PointerEventData eventData)
        {
            foreach (ButtonBehaviour bb in buttonBehaviours)
            {
                if (bb == null)
                    continue;
                if (bb.advancedSettings.UsePointerEnter)
                    bb.OnPointerEnter(eventData);
            }
            if (onEnter != null && Interactable)
                onEnter.Invoke();
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
            foreach (ButtonBehaviour bb in buttonBehaviours)
            {
                if (bb == null)
                    continue;
                if (bb.advancedSettings.UsePointerExit)
                    bb.OnPointerExit(eventData);
            }
            if (onExit != null && Interactable)
                onExit.Invoke();
        }

        public virtual void OnPointerUp(PointerEventData eventData = null)
        {
            foreach (ButtonBehaviour bb in buttonBehaviours)
            {
                if (bb == null)
                    continue;
                if (bb.advancedSettings.UsePointerUp)
                    bb.OnPointerUp(eventData);
            }
            if (onUp != null && Interactable)
                onUp.Invoke();
        }

        /// <summary>
        /// Unity calls Reset when the component is added or reset in the editor. It removes the
        /// listed behaviours with DestroyImmediate, which, unlike Destroy, also works in edit mode.
        /// </summary>
        public virtual void Reset()
        {
            if (buttonBehaviours == null)
                return;
            foreach (ButtonBehaviour bb in buttonBehaviours)
            {
                if (bb != null)
                    DestroyImmediate(bb);
            }
        }

        public void ToggleSelected()
        {
            Selected = !Selected;
        }

        /// <summary>
        /// Applies a bool to the aspect named by buttonState: interactable, selected, or the
        /// object's active state. Unlisted values are ignored.
        /// </summary>
        public void SetButtonState(ButtonState buttonState, bool value)
        {
            switch (buttonState)
            {
                case ButtonState.DisableButton:
                    Interactable = value;
                    break;
                case ButtonState.SelectButton:
                    Selected = value;
                    break;
                case ButtonState.HideButton:
                    this.gameObject.SetActive(value);
                    break;
            }
        }
    }
}
