using UnityEngine;

/// <summary>
/// Scene helper: setting killMe in the inspector reports an ally death once, then hides this
/// object.
/// </summary>
public class TestAlly : MonoBehaviour {

    public bool killMe;

	// Update is called once per frame
	void Update () {
        if (killMe)
        {
            EventManager.AllyKilled(transform);
            killMe = false;
            gameObject.SetActive(false);
        }
	}
}
