/*
 * Every physics step, switches off any assigned toggle that is on while no finger touches the
 * screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class InputToggles : MonoBehaviour {

	public Toggle[] Toggles;

	void FixedUpdate(){
		foreach (var t in Toggles) {
			if (t == null) {
				continue;
			}
			if (t.isOn && Input.touchCount == 0) {
				t.isOn = false;
			} 
		}
	}
}
