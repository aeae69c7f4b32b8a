/*
 * Runs a daily prize wheel in Unity. A button press picks a winning slot through GetGenerateItem,
 * unless DebugWheel is on. DOTween then spins the wheel many full turns so it stops inside that
 * slot, with scale, tint, wave and audio effects layered over the spin. When the rotation ends,
 * the slot's reward is granted and shown, and the claim is recorded and saved. The counter label
 * and button then refresh. The five tweens are kept in an array so that disabling the component
 * can kill them and restore the resting look, and the spins made since Awake are reported to
 * analytics at that point.
 */
using System;
using DG.Tweening;
using UnityEngine;
using WelbeVel.ShaderFx;
using WelbeVel.Effects;
using UnityEngine.UI;
using UnityEngine.Events;
using WelbeVel.UI;
using WelbeVel.Analytics;
namespace WelbeVel.SpinTheWheel
{
    [RequireComponent(typeof(AudioSource))]
    public class DailySpin : SpinTheWheelBase
    {
        /// <summary>
        /// Counts spins since Awake, which is the only place it is reset; OnDisable sends it to
        /// analytics.
        /// </summary>
        private int spinCounter;
        [Header("Debug")]
        public bool DebugWheel;
        /// <summary>
        /// Index of the winning slot; when DebugWheel is set, the inspector value is used as is
        /// instead of a generated one.
        /// </summary>
        public int CurrentItem;
        /// <summary>
        /// Full turns added before the wheel stops; 60 adds 21600 degrees of travel.
        /// </summary>
        public int totalSpins = 60;
        [Header("Settings")]
        public Ease EaseType;
        public float duration;
        public Ease ScaleEase;
        public float StartScaleDelay;
        public float EndScaleDelay;
        [Space]
        public float StartScale = 0.9f;
        [Space]
        public float EndScale = 1.3f;
        public Color OverdriverColor;
        [Header("Objects")]
        public GameObject Wheel;
        public Image WheelImage;
        public UIButton Button;
        public GameObject SpinEffect;
        public WaveFx WaveFx;
        public TextShakeEffect TextShakeEffect;
        public Text SpinCounterText;

        [Header("Audio")]
        public AudioClip StartWheelSound;
        public AudioClip CompleteSound;

        protected AudioSource audioSource;
        [Header("Unity Events")]
        public UnityEvent SpinWheelStarted;
        public UnityEvent SpinWheelComplete;


        /// <summary>
        /// Slot 0 holds the rotation (the mid-point settle reuses it), slots 1 and 2 the scale down
        /// and up, and slots 3 and 4 the tint to OverdriverColor and back to white.
        /// </summary>
        protected Tween[] wheeltween = new Tween[5];
        public float ItemAngle
        {
            // Each slot's share of the circle; 8 items gives 45 degrees.
            get { return 360f / WheelItems.Length; }
        }
        protected override void Awake()
        {
            base.Awake();
            spinCounter = 0;
            if (Button != null)
            {
                Button.onClick.AddListener(SpinWheel);
            }
            audioSource = GetComponent<AudioSource>();
            audioSource.clip = StartWheelSound;
            if (Wheel != null)
            {
                Wheel.transform.localScale = Vector3.one * StartScale;
                // Integer Range excludes its upper bound, so the start angle is 2 to 357 degrees.
                Wheel.transform.eulerAngles = new Vector3(0, 0, UnityEngine.Random.Range(2, 358));
            }
            else
            {
                Debug.LogError("Wheel GameObject is missing");
            }
            if (SpinEffect != null)
            {
                SpinEffect.SetActive(false);
            }
            if (TextShakeEffect != null)
            {
                TextShakeEffect.gameObject.SetActive(false);
            }

        }


        protected override void SpinChanged()
        {
            base.SpinChanged();
            if (SpinCounterText != null)
            {
                SpinCounterText.text = SpinCount.ToString();
            }
            if (Button != null)
            {
                // The button is clickable only while spins remain.
                Button.Interactable = SpinCount > 0;
            }

        }
        protected virtual void OnEnable()
        {
            SpinChanged();
        }

        protected virtual void OnDisable()
        {
            // Disabling mid-spin kills the tweens and still fires SpinWheelComplete, so listeners
            // see the spin end.
            Reset();
            if (SpinWheelComplete != null)
            {
                SpinWheelComplete.Invoke();
            }
            WelbeVel.Analytics.AnalyticsManager.CreateEvent("DailySpin", "Spun " + spinCounter + " times in a row");
        }

        public virtual void SpinWheel()
        {
            if (Wheel == null)
            {
                Debug.LogWarning("Wheel GameObject is missing");
                return;
            }
            ResetAllItemEffects();
            if (Button != null)
                Button.Interactable = false;
            if (!DebugWheel)
                CurrentItem = GetGenerateItem();
            // With 8 items and CurrentItem 3, this is 135 plus a float in [0, 45), say 150;
            // subtracting 21600 gives -21450, which still ends at 150 degrees, inside slot 3.
            float wheelAngle = ItemAngle * CurrentItem + UnityEngine.Random.Range(0, ItemAngle);
            wheelAngle = wheelAngle - 360 * totalSpins;
            PlaySpinEffect(wheelAngle);
            WaveFx.Fade(1, 100);
            WaveFx.FadeAlpha(1, 5).SetDelay(2);
            audioSource.Play();
            if (SpinWheelStarted != null)
            {
                SpinWheelStarted.Invoke();
            }
            spinCounter++;
        }

        protected void TweenWheelToMidPoint()
        {
            // Settles on the slot's centre after a one-second delay, for example 3 * 45 + 22.5 =
            // 157.5; without FastBeyond360 it takes the short path.
            float wheelAngle = ItemAngle * CurrentItem + ItemAngle / 2f;
            wheeltween[0] = Wheel.transform.DORotate(new Vector3(0, 0, wheelAngle), 1f).SetDelay(1);
        }

        protected virtual void PlaySpinEffect(float wheelAngle)
        {
            // FastBeyond360 makes DOTween travel through every full turn instead of the shortest
            // path. OnComplete is what grants the reward.
            wheeltween[0] = Wheel.transform.DORotate(new Vector3(0, 0, wheelAngle), duration, RotateMode.FastBeyond360).SetEase(EaseType).OnComplete(OnSpinWheelComplete);
            Wheel.transform.localScale = Vector3.one * StartScale;
            // The four effect tweens are ordered only by their delays. The scale-up and overdrive
            // tint start after StartScaleDelay, and the scale-back and white tint after
            // EndScaleDelay.
            wheeltween[1] = Wheel.transform.DOScale(StartScale, .7f).SetDelay(EndScaleDelay).SetEase(ScaleEase);
            wheeltween[2] = Wheel.transform.DOScale(EndScale, .7f).SetDelay(StartScaleDelay).SetEase(ScaleEase);
            // OnPlay switches the overdrive effect on or off when each tint starts.
            wheeltween[3] = WheelImage.DOColor(OverdriverColor, .7f).SetDelay(StartScaleDelay).SetEase(ScaleEase).OnPlay(() => { OnSpinOverDriveEffect(true); });
            wheeltween[4] = WheelImage.DOColor(Color.white, .7f).SetDelay(EndScaleDelay).SetEase(ScaleEase).OnPlay(() => { OnSpinOverDriveEffect(false); });

        }

        protected virtual void OnSpinOverDriveEffect(bool active)
        {
            if (SpinEffect != null)
            {
                SpinEffect.SetActive(active);
            }
            if (active)
            {
                WaveFx.TweenScale(.2f, 1);
            }
            else
            {
                WaveFx.TweenScale(0, 2);
                WaveFx.Fade(WaveFx.DefaultBackground.a, 500);
                WaveFx.FadeAlpha(0, 2).SetDelay(1);
            }

        }

        protected virtual void OnSpinWheelComplete()
        {

            // The reward is granted at once, before the wheel settles on the slot centre.
            WheelItems[CurrentItem].PlayWinningEffect();
            WheelItems[CurrentItem].GetReward();

            TweenWheelToMidPoint();

            if (TextShakeEffect != null)
            {
                TextShakeEffect.gameObject.SetActive(true);
                TextShakeEffect.SetTextValue(WheelItems[CurrentItem].PopupMessage);
            }
            // SpinChanged runs after the claim and save so that the label and button show the
            // updated count.
            ItemClaimed(CurrentItem);
            if (SpinWheelComplete != null)
            {
                SpinWheelComplete.Invoke();
            }
            Save();
            SpinChanged();
        }

        protected void ResetAllItemEffects()
        {
            foreach (WheelItemBase item in WheelItems)
            {
                if (item != null)
                {
                    item.ResetEffect();
                }
            }
        }

        protected void Reset()
        {
            if (SpinEffect != null)
            {
                SpinEffect.SetActive(false);
            }
            if (TextShakeEffect != null)
            {
                TextShakeEffect.gameObject.SetActive(false);
            }
            if (audioSource != null)
            {
                audioSource.Stop();
            }
            ResetAllItemEffects();
            // Unlike the other objects, Wheel and WheelImage are used here without a null check.
            Wheel.transform.localScale = Vector3.one * StartScale;
            WheelImage.color = Color.white;
            if (Button != null)
            {
                Button.Interactable = SpinCount > 0;
            }
            if (WaveFx != null)
            {
                WaveFx.Reset();
            }
            foreach (Tween t in wheeltween)
            {
                if (t != null)
                    t.Kill(false);
            }
        }
    }
}
