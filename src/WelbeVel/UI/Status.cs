/*
 * Updates the player HUD from EventManager: the health fill with a danger pulse, plus a speed hook
 * for subclasses. Handlers are attached while enabled and primed with speed 0 and full health so
 * the HUD starts in a known state. The speed handler is empty and virtual here, and Start picks
 * the speed unit from the current region.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Globalization;

namespace WelbeVel.UI
{
    public class Status : MonoBehaviour
    {
        [Header("Health")]
        public UnityEngine.UI.Image HealthBar;
        [Header("Speed")]
        public Slider SpeedBar;
        public Text SpeedText;
        public Image speedBar;

        #region Private Variables
        protected Player _Player;
        private Tween dangerTween;
        private Color startColor;
        private bool isMetric = false;
        private string speedUnit = "Mph";
        #endregion

        protected void Awake()
        {
            _Player = FindObjectOfType<Player>();
            // Captured in Awake before any tween runs, so it holds the bar's own color for
            // restoring later.
            startColor = HealthBar.color;
        }

        void Start()
        {
            // Metric regions get Kmh and others Mph; with no region it falls back to metric.
            if (RegionInfo.CurrentRegion != null)
            {
                isMetric = RegionInfo.CurrentRegion.IsMetric;
            }
            else
            {
                isMetric = true;
            }

            speedUnit = isMetric ? "Kmh" : "Mph";
        }

        protected virtual void OnEnable()
        {
            EventManager.OnRegisterPlayer += OnRegisterPlayer;
            EventManager.OnPlayerHealthChanged += EventManager_OnPlayerHealthChanged;
            EventManager.OnPlayerSpeedChanged += EventManager_OnPlayerSpeedChanged;

            EventManager_OnPlayerSpeedChanged(0);
            EventManager_OnPlayerHealthChanged(1.0f);
        }

        protected virtual void OnDisable()
        {
            EventManager.OnRegisterPlayer -= OnRegisterPlayer;
            EventManager.OnPlayerHealthChanged -= EventManager_OnPlayerHealthChanged;
            EventManager.OnPlayerSpeedChanged -= EventManager_OnPlayerSpeedChanged;
        }

        protected void OnRegisterPlayer(Transform trans)
        {
            // A registered player replaces the one found by FindObjectOfType in Awake.
            _Player = trans.GetComponent<Player>();
        }

        protected virtual void EventManager_OnPlayerHealthChanged(float item)
        {
            if (HealthBar != null)
                HealthBar.fillAmount = item;

            if(HealthBar.fillAmount > 0.25f && HealthBar.color != startColor)
            {
                HealthBar.color = startColor;
            }

            // At 25% or less a looping red yoyo tween starts unless one is already playing. For
            // example, 0.2 starts it, and a later 0.5 restores startColor above and kills the
            // tween.
            if (HealthBar.fillAmount <= 0.25f)
            {
                if (dangerTween == null || !dangerTween.IsPlaying())
                {
                    dangerTween = HealthBar.DOColor(Color.red, 0.5f).SetLoops(-1, LoopType.Yoyo);
                }
            }
            else
            {
                if (dangerTween != null)
                    dangerTween.Kill();
            }
        }

        protected virtual void EventManager_OnPlayerSpeedChanged(float item)
        {
        }
    }
}
