/*
 * Each time it is enabled, shows the next texture from Screens, wrapping to the first after the
 * last.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingScreenImage : MonoBehaviour {

	public Texture[] Screens;
	int lastIndex;
	RawImage image;

	void Awake(){
		image = GetComponent<RawImage> ();
	}

	void OnEnable(){
		image.texture = Screens [lastIndex];
		lastIndex++;
		if (lastIndex == Screens.Length) {
			lastIndex = 0;
		}
	}
}
