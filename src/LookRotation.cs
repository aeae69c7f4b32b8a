/*
 * Every frame, turns this object to face the main camera while staying upright.
 */
using UnityEngine;

public class LookRotation : MonoBehaviour {

    void Update () {
        if (Camera.main != null)
        {
            transform.LookAt(Camera.main.transform.position, -Vector3.down);
        }
	}
}
