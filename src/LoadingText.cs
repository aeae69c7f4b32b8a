/*
 * Animates a text label by appending one, two, then three dots to its starting text, two seconds
 * apart, and repeats while the coroutine keeps running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.LoadingScreen;

public class LoadingText : MonoBehaviour {


    public Text textComponent;

    protected string text;

    public float waitTime = 3;

    // Use this for initialization
    void OnEnable() {
        // The base text is captured on each enable, so the dots are added to it rather than piling
        // up on text that already has dots.
        text = textComponent.text;
        
        StartCoroutine(loadingTextEffect(2f));
    }

    IEnumerator loadingTextEffect(float waitTime) {
        textComponent.text = text + ".";

        yield return new WaitForSeconds(waitTime);

        textComponent.text = text + "..";

        yield return new WaitForSeconds(waitTime);

        textComponent.text = text + "...";

        yield return new WaitForSeconds(waitTime);

        StartCoroutine(loadingTextEffect(2f));
    }
}
