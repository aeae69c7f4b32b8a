/*
 * Flashes the Image on each direct child in turn: after Delay, each child scales from ScaleFrom to
 * 1 while tinting to FlashToColor, staggered by ChildDelay, then tints to EndColor.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ChildAffector : MonoBehaviour 
{
    public bool PlayOnAwake;
    public float Delay;     // the delay of the entire animation
    public float ChildDelay = 1;    // the delay between every child animation
    public float EndDelay = 1; //The delay between showing a child and making it disappear
    public Color StartingColor;
    public Color FlashToColor;
    public Color EndColor;
    public float ScaleFrom = 1;
    public float FlashToDuration = 1;
    public float ToEndDuration = 1;

    private Image[] images;

	void Awake () 
    {
        Init();

        if (PlayOnAwake)
            Play();
	}

    private void Init()
    {
        // Every direct child must carry an Image, because its colour is set straight after
        // GetComponent.
        images = new Image[transform.childCount];
        for (int i = 0; i < transform.childCount; i++)
        {
            images[i] = transform.GetChild(i).GetComponent<Image>();
            images[i].color = StartingColor;
        }
    }

    private void SetInitColors()
    {
        for (int i = 0; i < images.Length; i++)
        {
            images[i].color = StartingColor;
        }
    }

    /// <summary>
    /// Reached only from Awake when PlayOnAwake is set; colours are reset first so the animation
    /// starts from StartingColor.
    /// </summary>
    private void Play()
    {
        SetInitColors();

        DOVirtual.DelayedCall(Delay, Animate);
    }

    private void Animate()
    {
        for (int i = 0; i < images.Length; i++)
        {
            RectTransform rect = images[i].transform as RectTransform;
            rect.localScale = new Vector3(ScaleFrom, ScaleFrom, 1);
            rect.DOScale(1, FlashToDuration).SetDelay(i * ChildDelay).SetEase(Ease.Linear);
            images[i].DOColor(FlashToColor, FlashToDuration).SetDelay(i * ChildDelay);
            // The end tint is offset by EndDelay rather than ChildDelay: with ChildDelay,
            // FlashToDuration and EndDelay all 1, child 2 flashes from 2 to 3 seconds and starts
            // its end tint at 3 seconds.
            images[i].DOColor(EndColor, ToEndDuration).SetDelay(FlashToDuration + EndDelay * i);
        }
    }

	void Update () 
    {
		
	}
}
