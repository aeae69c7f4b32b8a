/*
 * Cooldown boost button: a click raises the boost event with BoostDuration, locks the button for
 * ResetTime seconds, drains the optional fill image from full to empty over the same time, and
 * plays the boost sound.
 */
using UnityEngine;

using WelbeVel;
using WelbeVel.UI;
using WelbeVel.Audio;
using DG.Tweening;
using UnityEngine.UI;

[RequireComponent(typeof(UIButton))]
public class BoostButton : MonoBehaviour 
{
    public Image BoostImage;
    [Header("Audio")]
    public AudioClip BoostSound;

    protected UIButton UIButton;
    protected Tween _boost;
    public float BoostDuration = 1;
    public float ResetTime = 5;

    protected void OnEnable()
    {
        UIButton = GetComponent<UIButton>();
        UIButton.onClick.AddListener(OnClick);
        if(BoostImage != null)
            BoostImage.fillAmount = 0;
    }
    protected void OnDisable()
    {
        UIButton.onClick.RemoveListener(OnClick);
    }

    protected void OnClick()
    {
        EventManager.DoBoost(BoostDuration);

        UIButton.Interactable = false;

        if (BoostImage != null)
        {
            BoostImage.fillAmount = 1;
            // With ResetTime 5 the fill drops from 1 to 0 over 5 seconds, reaching empty just as
            // the delayed call makes the button clickable again.
            BoostImage.DOFillAmount(0, ResetTime);
        }

        _boost = DOVirtual.DelayedCall(ResetTime, () => 
        {
            UIButton.Interactable = true;
        });
        Singleton<AudioManager>.Instance.PlayOneShot(BoostSound);
    }
}
