/*
 * Swaps the object under this transform between a full ship and a placeholder as its visibility
 * changes. It returns the old object and requests the new one through EventManager. Each spawned
 * object's IsShipVisible reports only the opposite transition, which calls SetVisibility and so
 * triggers the next swap. SetShipPrefabs must be called first to supply both prefabs and spawn the
 * first object. Once the root Health reports death, the current object is no longer swapped.
 */
using UnityEngine;
using System;

public class IsShipVisibleListener : MonoBehaviour {

    Transform Currentship;
    IsShipVisible curShip;
    GameObject shipPrefab;
    GameObject placeholderPrefab;
    [HideInInspector]
    public bool VisibilityState;
    bool isAlive = true;
    protected Database.Ship shipData;
    System.Action<GameObject> setLayer;
    Transform destroyedShip;

    // Use this for initialization
    void Start () {
        // Death only stops further swaps; the current object is kept.
        transform.root.GetComponent<Health>().OnDeath += isShipDead;
    }

    void OnDisable()
    {
        if(curShip != null){
            curShip.BecameInVisible -= IsInvisible;
            curShip.BecameVisible -= IsVisible;
        }
    }

    public void Recycle()
    {
        ResetShip();

        EventManager.ShipRecycle(Currentship);
    }

    /// <summary>
    /// Only one handler is ever attached at a time, but the state may already have flipped when a
    /// swap calls this, so both are detached.
    /// </summary>
    void ResetShip()
    {
        if (curShip == null)
            return;

        curShip.BecameInVisible -= IsInvisible;
        curShip.BecameVisible -= IsVisible;
    }

    /// <summary>
    /// Unity's null check is true after this component is destroyed, so only the handlers are
    /// detached and nothing is spawned.
    /// </summary>
    void ToggleVisibility()
    {
        if(this == null){
            curShip.BecameInVisible -= IsInvisible;
            curShip.BecameVisible -= IsVisible;
            return;
        }
        if (Currentship != null)
        {
            ResetShip();

            EventManager.ShipRecycle(Currentship);
        }

        GameObject ship = null;

        // VisibilityState starts false unless set beforehand, so the first spawn from
        // SetShipPrefabs is the placeholder.
        if (VisibilityState)
            ship = EventManager.RequestEnemy(shipPrefab);
        else
            ship = EventManager.RequestEnemy(placeholderPrefab);

        if(ship != null)
        {
            ship.transform.SetParent(transform);

            ship.transform.localPosition = Vector3.zero;
            ship.transform.localEulerAngles = Vector3.zero;

            Currentship = ship.transform;

            curShip = ship.GetComponentInChildren<IsShipVisible>();

            // If the new object has no IsShipVisible, no handler is attached and that object never
            // triggers another swap.
            if (curShip == null)
                return;

            if (setLayer != null)
                setLayer(gameObject);

            if (VisibilityState)
                curShip.BecameInVisible += IsInvisible;
            else
                curShip.BecameVisible += IsVisible;
        }
    }

    public void IsVisible()
    {
        SetVisibility(true);
    }

    public void IsInvisible()
    {
        SetVisibility(false);
    }

    public void SetVisibility(bool state)
    {
        // Repeated reports of the same state are ignored, so a swap happens only on a real change.
        if (isAlive && VisibilityState != state)
        {
            VisibilityState = state;
            ToggleVisibility();
        }
    }

    public void SetShipPrefabs(GameObject ship, GameObject placeholder, System.Action<GameObject> action)
    {
        shipPrefab = ship;
        placeholderPrefab = placeholder;
        setLayer = action;
        ToggleVisibility();
    }

    void isShipDead()
    {
        isAlive = false;
    }
}
