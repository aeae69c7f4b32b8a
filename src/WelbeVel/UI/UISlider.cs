/*
 * Extends Unity's Slider so dragging raises onBeginDrag, onDrag and onEndDrag while the slider is
 * interactable, and onValueChanged is raised only when a drag ends.
 */
namespace WelbeVel.UI
{
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.EventSystems;

    public class UISlider : Slider, IBeginDragHandler, IEndDragHandler
    {
        public ClickEvent onBeginDrag;
        public ClickEvent onDrag;
        public ClickEvent onEndDrag;

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (onBeginDrag != null && interactable)
                onBeginDrag.Invoke(eventData);
        }

        public override void OnDrag(PointerEventData eventData)
        {
            base.OnDrag(eventData);
            if (onDrag != null && interactable)
                onDrag.Invoke(eventData);
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (onEndDrag != null && interactable)
                onEndDrag.Invoke(eventData);

            // Set passes false for the callback, so this rounding, e.g. 2.6 to 3, stays silent and
            // onValueChanged is invoked by hand.
            value = Mathf.RoundToInt(value);
            if (onValueChanged != null)
                onValueChanged.Invoke(value);
        }

        protected override void Set(float input, bool sendCallback = true)
        {
            // Drops sendCallback, so neither dragging nor assigning value notifies listeners.
            base.Set(input, false);
        }
    }

    [System.Serializable]
    public class ClickEvent : UnityEngine.Events.UnityEvent<PointerEventData>
    {
    }
}
