/*
 * Relays Unity's renderer visibility callbacks on this object as events. The null checks skip
 * raising an event when nobody is subscribed.
 */
using UnityEngine;

public class IsShipVisible : MonoBehaviour {

    public event EventManager.Event BecameVisible;
    public event EventManager.Event BecameInVisible;

    public void OnBecameVisible()
    {
        if (BecameVisible != null)
            BecameVisible();
    }

    public void OnBecameInvisible()
    {
        if (BecameInVisible != null)
            BecameInVisible();
    }
}
