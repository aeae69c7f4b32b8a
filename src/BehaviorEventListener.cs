/*
 * Forwards ShipAttack calls to OnShipAttack subscribers as the target's transform; with no
 * subscribers, nothing happens.
 */
using UnityEngine;

public class BehaviorEventListener : MonoBehaviour
{
    public EventManager.GenericDelegate<Transform> OnShipAttack;

    public void ShipAttack(GameObject target)
    {
        if (OnShipAttack != null)
        {
            OnShipAttack(target.transform);
        }
    }

}
