using UnityEngine;

/// <summary>
/// Scene helper: setting killMe raises an enemy kill once, then hides this object.
/// </summary>
public class TestEnemy : MonoBehaviour {

    public bool killMe;

	// Update is called once per frame
	void Update () {
        if (killMe)
        {
            EventManager.EnemyKilled(transform);
            killMe = false;
            gameObject.SetActive(false);
        }
	}
}
