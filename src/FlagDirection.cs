/*
 * Keeps a cloth flag's wind pointing the same way relative to its root object as that object
 * turns, and switches the cloth off while no camera sees the renderer.
 */
using UnityEngine;

public class FlagDirection : MonoBehaviour 
{
	Vector3 baseAcceleration;
	Vector3 baseRandomAcceleration;

	Cloth flag;

	void Awake ()
	{
		flag = GetComponent<Cloth>();

		baseAcceleration = flag.externalAcceleration;
		baseRandomAcceleration = flag.randomAcceleration;
	}

	void OnBecameVisible ()
	{
		flag.enabled = true;
	}

	void OnBecameInvisible ()
	{
		flag.enabled = false;
	}

	void Update () 
	{
		flag.externalAcceleration = Quaternion.Euler(transform.root.eulerAngles) * baseAcceleration;
		flag.randomAcceleration = Quaternion.Euler(transform.root.eulerAngles) * baseRandomAcceleration;
	}
}
