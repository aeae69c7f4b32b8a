/*
 * Each frame, including in the editor, turns this object to face the same way as the main camera,
 * using the camera's up.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CameraFacingBillboard : MonoBehaviour
{
	void Update()
	{
		transform.LookAt (transform.position + Camera.main.transform.rotation * Vector3.forward, Camera.main.transform.rotation * Vector3.up);
	}
}
