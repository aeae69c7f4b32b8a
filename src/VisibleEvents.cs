/*
 * Relays Unity's renderer visibility callbacks to an inspector-bindable event, passing true when
 * the renderer becomes visible and false when it becomes invisible.
 */
using UnityEngine;
using UnityEngine.Events;

public class VisibleEvents : MonoBehaviour
{
    public VisibleEvent OnVisible;

    void OnBecameInvisible()
    {
        if (OnVisible != null)
        {
            OnVisible.Invoke(false);
        }
    }

    void OnBecameVisible()
    {
        if (OnVisible != null)
        {
            OnVisible.Invoke(true);
        }
    }
}

/// <summary>
/// A concrete non-generic subclass lets Unity serialize the bool event and show it in the
/// inspector.
/// </summary>
[System.Serializable]
public class VisibleEvent : UnityEvent<bool> { }
