using UnityEngine;

/// <summary>
/// Spins the object by Direction degrees per second around its local axes.
/// </summary>
public class Rotate : MonoBehaviour 
{
	public Vector3 Direction;

	// Update is called once per frame
	void Update () 
	{
		transform.localRotation *= Quaternion.Euler(Direction * Time.deltaTime);
	}
}
