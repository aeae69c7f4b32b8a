/*
 * Decides from PlayerPrefs flags whether to show the rate prompt and a standing rate button.
 * NoRate at 1 suppresses both, ShowRateButton at 1 shows the button, and AskToRate at 3 or more
 * opens the prompt.
 */
using UnityEngine;
using WelbeVel.Analytics;

public class RateScreen : MonoBehaviour
{
    public GameObject Screen;
    public GameObject RateButton;

    private void Awake()
    {
        RateButton.SetActive(false);

        if (PlayerPrefs.GetInt("NoRate",0) == 0)
        {
            if (PlayerPrefs.GetInt("ShowRateButton",0) == 1)
            {
                ShowRateButton();
            }

            if (PlayerPrefs.GetInt("AskToRate", 0) >= 3)
            {
                Screen.gameObject.SetActive(true);
            }
        }
    }

    private void ShowRateButton()
    {
        RateButton.SetActive(true);
    }

    public void Rate()
    {
        // Opens the app's store page by bundle id and sets NoRate, so later Awakes show neither
        // the prompt nor the button.
        Application.OpenURL("market://details?id=" + vg_interstitial.GBundleId);
        PlayerPrefs.SetInt("NoRate", 1);
        AnalyticsManager.CreateEvent("Social", "Pressed Rate");
        Close();
    }

    public void NotNow()
    {
        // Declining resets the ask count and keeps the button shown from then on.
        PlayerPrefs.SetInt("AskToRate", 0);
        PlayerPrefs.SetInt("ShowRateButton", 1);
        ShowRateButton();
        Close();
    }

    private void Close()
    {
        Screen.gameObject.SetActive(false);
    }
}
