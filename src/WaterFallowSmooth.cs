/*
 * Keeps this object at the target's x and z, with y fixed at zero, every frame. Player
 * registration through EventManager sets the target and snaps there at once.
 */
using UnityEngine;

public class WaterFallowSmooth : MonoBehaviour
{
	public Transform Target;
	public float SmoothTime;

	private Vector3 velocity = Vector3.zero;

	private void OnEnable()
	{
		EventManager.OnRegisterPlayer += EventManager_OnRegisterPlayer;
	}

	private void OnDisable()
	{
		EventManager.OnRegisterPlayer -= EventManager_OnRegisterPlayer;
	}

	private void EventManager_OnRegisterPlayer(Transform item)
	{
		this.Target = item;

		//Set pos immideately
		var newPos = item.position;
		newPos.y = 0f;
		transform.position = newPos;
	}

	void Start()
	{
		if (Target != null)
		{
			// Start copies y too; Update flattens it to zero on the next frame.
			transform.position = Target.position;
		}
	}

	// Update is called once per frame
	void Update()
	{
		if (Target != null)
		{
			var wantedPosition = Target.position;
			wantedPosition.y = 0f;
			transform.position = wantedPosition;
		}
	}
}
