// The game's camera sensitivity slider: a Slider that tells when the player lets go of it.
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace WelbeVel.UI
{
    public class CameraSensitivity : Slider
    {
        public UnityEvent OnReleased = new UnityEvent();

        public override void OnPointerUp(PointerEventData eventData)
        {
            base.OnPointerUp(eventData);
            OnReleased.Invoke();
        }
    }
}
