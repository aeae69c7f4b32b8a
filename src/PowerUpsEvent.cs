/*
 * Forwards special-weapon click and use events from EventManager to inspector UnityEvents that
 * carry the special type, but only when the reported amount is above zero.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class PowerUpsEvent : MonoBehaviour
{
    [Serializable]
    public class SpecialUnityEvent : UnityEvent<SpecialType> { }
    public SpecialUnityEvent OnUse;
    public SpecialUnityEvent OnClick;

    private void OnEnable()
    {
        EventManager.OnSpecialClick += OnSpecialClicked;
        EventManager.OnSpecialUsed += OnSpecialUsed;
    }

    private void OnDisable()
    {
        EventManager.OnSpecialClick -= OnSpecialClicked;
        EventManager.OnSpecialUsed -= OnSpecialUsed;
    }

    private void OnSpecialUsed(SpecialType item, int amount)
    {
        if (amount > 0)
        {
            if(OnUse != null)
            {
                OnUse.Invoke(item);
            }
        }
    }

    private void OnSpecialClicked(SpecialType item, int amount)
    {
        if (amount > 0)
        {
            if (OnClick != null)
            {
                OnClick.Invoke(item);
            }
        }
    }
}
