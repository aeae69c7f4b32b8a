/*
 * Relays this object's trigger enter and exit to an inspector-assigned UnityEvent, passing the
 * other collider with true on enter and false on exit.
 */
using UnityEngine;
using UnityEngine.Events;


public class BoxCollisionEvents : MonoBehaviour 
{
	public CollisionEvents OnCollision;
	
	void OnTriggerEnter(Collider other)
	{
		if (OnCollision != null)
		{
			OnCollision.Invoke(other, true);
		}
	}
	
	void OnTriggerExit(Collider other)
	{
		if (OnCollision != null)
		{
			OnCollision.Invoke(other, false);
		}
	}
}

[System.Serializable]
public class CollisionEvents : UnityEvent<Collider, bool>
{}
