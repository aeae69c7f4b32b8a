using UnityEngine;


/// <summary>
/// Destroys its object once Deadline seconds of scaled time have passed.
/// </summary>
public class TimedDestroyer : MonoBehaviour 
{
	public float Deadline = 5;
	private float counter = 0;
	
	// Update is called once per frame
	void Update () 
	{
		counter += Time.deltaTime;
		if (counter > Deadline)
			Destroy(gameObject);
	}
}
