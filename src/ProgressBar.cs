/*
 * Each frame, copies the progress of the LoadingScreen on the same object into an image fill and a
 * percentage label.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.LoadingScreen;

public class ProgressBar : MonoBehaviour
{
    public Image Bar;
    public Text Text;

    private LoadingScreen ls;

    void Start()
    {
        ls = GetComponent<LoadingScreen>();
    }

    void Update()
    {
        if (Bar != null)
            Bar.fillAmount = ls.Progress;

        if (Text != null)
            Text.text = (int)(ls.Progress * 100) + "%";
    }
}
