/*
 * Registers its transform as the player with EventManager on Start.
 */
using UnityEngine;

public class TestPlayer : MonoBehaviour {

	void Start () {
        EventManager.RegisterPlayer(transform);
    }
}
