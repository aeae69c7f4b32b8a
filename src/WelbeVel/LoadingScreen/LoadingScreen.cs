/*
 * Drives a loading overlay for scene changes and for ad breaks that load nothing. Load starts an
 * async scene load and subscribes to the ad wrapper. When the wrapper reports a close or a
 * failure, or straight away if there is no ad, ShowScene runs after SceneDelay real seconds.
 * LoadFake shows the overlay and, at most once every 40 real seconds, an ad. SafetyClose then
 * hides the overlays and restores time. LoadingReady either starts the game directly or pauses
 * time and pops in the start button. Delays use unscaled time because Time.timeScale is often 0
 * here.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using UnityEngine.UI;

namespace WelbeVel.LoadingScreen
{

    /// <summary>
    /// Singleton loading overlay. It loads the next scene in the background but holds activation
    /// until the ad wrapper, if there is one, reports a close or a failure, then shows the scene
    /// after SceneDelay real-time seconds.
    /// </summary>
    public class LoadingScreen : Singleton<LoadingScreen>
    {

        [Header("Shows the ad when scene is loaded")]
        public bool EnableAd = true;

        private IShowAd ad;

        [Header("Canvas overlay to show when loading")]
        public GameObject OverLay;
        public GameObject BlackOverLay;

        public bool PreloadAfterSceneLoad;

        public UnityEvent OnAdClosedEvent;
        public UnityEvent OnSafetyCloseEvent;

        public bool LoadingMenu;

        [Header("Amount of seconds before showing the scene")]
        public float SceneDelay;

        private bool isVirtuallyDone = false;

        private float FakeLoad;

        private bool isFakeLoading;

        [Header("Loading bar")]
        public Image loadingBar;
        public WelbeVel.UI.UIButton StartBattle;
        public Transform StartBattleTransform;
        public Text loadingText;
        public LoadingText loadingTextClass;
        public GameObject loadingIcon;
        private float lastAd;
        protected Tween startBattleTween;
        [SerializeField]
        private GameObject missionBriefing;
        [SerializeField]
        private GameObject missionObjectives;

        protected override void Ini()
        {
            // Optional: this is null when no component on this object implements IShowAd, and
            // every ad step below is then skipped.
            ad = (IShowAd)GetComponent(typeof(IShowAd));
            StartBattle.onClick.AddListener(StartGame);
            LoadingMenu = false;
        }

        private void OnEnable()
        {
            loadingText.text = "LOADING";
            loadingIcon.SetActive(true);
        }

        public void LoadingReady(bool doneLoading)
        {
            // LoadingMenu acts as a one-shot flag, because it is reset to false at the end of this
            // call whichever branch runs.
            if (LoadingMenu)
            {
                StartGame();
                // SetUpdate(true) runs the delay on unscaled time, so the 0.3 s passes even while
                // timeScale is 0.
                DOVirtual.DelayedCall(0.3f, () =>
                {
                    HideLoadingScreen();
                    Time.timeScale = 1;
                }).SetUpdate(true);
            }
            else
            {
                // Game time stays frozen while the ready screen is up; StartGame sets it back to
                // 1.
                Time.timeScale = 0;
                BlackOverLay.SetActive(false);
                if (doneLoading)
                {
                    loadingTextClass.StopAllCoroutines();
                    loadingText.text = "READY";
                    loadingIcon.SetActive(false);

                    StartBattle.gameObject.SetActive(true);
                    // Kills a running scale tween first, so that a second call does not leave two
                    // tweens driving the button's scale.
                    if (startBattleTween != null) startBattleTween.Kill();
                    StartBattleTransform.localScale = Vector3.zero;
                    // Scales from 0 to 1 over 1 s after a 0.35 s pause, on unscaled time, with a
                    // bouncing ease.
                    startBattleTween = StartBattleTransform.DOScale(1, 1).
                        SetDelay(0.35f).
                        SetUpdate(true).
                        SetEase(Ease.OutBounce);

                }
            }

            LoadingMenu = false;
        }

        public float Progress
        {
            get
            {
                // Returns 0 before any Load. With activation held back, Unity's progress stops at
                // 0.9 until ShowScene releases it.
                if (async == null) return 0;
                return async.progress;
            }
        }

        public void ShowLoadingScreen()
        {
            if (StartBattle != null) StartBattle.gameObject.SetActive(false);
            if (OverLay != null) OverLay.SetActive(true);
            if (BlackOverLay != null) BlackOverLay.SetActive(false);
            // The top banner appears only if the banner handler exists, ads are not switched off
            // and the account allows ads.
            if (HeyzapHandler.Instance != null && !AdsHandler.Instance.NoAds
                && Account.Instance.CanShowAd) HeyzapHandler.Instance.ShowBannerAd(HeyzapHandler.BannerPosition.Top, null);
        }

        public void HideLoadingScreen()
        {
            if (OverLay != null) OverLay.SetActive(false);
            if (BlackOverLay != null) BlackOverLay.SetActive(false);
            if (HeyzapHandler.Instance != null) HeyzapHandler.Instance.HideBannerAd();
        }

        private void StartGame()
        {
            // The game starts only if LoadInScenes allows it, but the text and time scale are
            // reset either way.
            if (LoadInScenes.Instance.CanStartGame)
            {
                LoadInScenes.Instance.StartGame();
            }
            loadingText.text = "LOADING";
            Time.timeScale = 1;
        }

        #region Loading

        private AsyncOperation async;

        public void Load(string levelName)
        {
            // A held-back load keeps isDone false until ShowScene runs, so any Load call before
            // then returns here and only one operation runs at a time.
            if (async != null && !async.isDone) return;
            isVirtuallyDone = false;

            if (ad != null)
            {
                // These subscriptions are matched by the removals in ShowScene, so repeated loads
                // do not stack handlers.
                ad.OnCloseCallBack += OnAdClosed;
                ad.OnFailCallBack += OnAdFailClosed;
            }

            OverLay.SetActive(true);
            StartCoroutine(LoadScene(levelName));
            // Without an ad there is no close or fail to wait for.
            if (ad == null) UnscaledInvoke("ShowScene", SceneDelay);
        }

        public void Load(int index)
        {
            if (async != null && !async.isDone) return;
            isVirtuallyDone = false;
            if (ad != null)
            {
                ad.OnCloseCallBack += OnAdClosed;
                ad.OnFailCallBack += OnAdFailClosed;
            }
            // Unlike the string overload, this one leaves OverLay as it is.
            StartCoroutine(LoadSceneByIndex(index));
            if (ad == null) UnscaledInvoke("ShowScene", SceneDelay);
        }

        IEnumerator LoadSceneByIndex(int index)
        {
            // StartCoroutine runs this up to the first yield at once, so async is set before Load
            // returns and before ShowScene can use it.
            async = SceneManager.LoadSceneAsync(index);
            
            //Set active end scene manually
            async.allowSceneActivation = false;
            // Yielding the operation waits for it to finish, which with activation held happens
            // only after ShowScene.
            yield return async;
        }

        IEnumerator LoadScene(string levelName)
        {
            async = SceneManager.LoadSceneAsync(levelName);

            //Set active end scene manually
            async.allowSceneActivation = false;
            yield return async;
        }

        private void OnAdFailClosed()
        {
            Debug.Log(this + " - OnAdFailClosed");
            UnscaledInvoke("ShowScene", SceneDelay);
        }

        private void OnAdClosed()
        {
            Debug.Log(this + " - OnAdClosed");
            UnscaledInvoke("ShowScene", SceneDelay);
        }

        private void ShowScene()
        {
            Debug.Log("Showing Next Scene");
            // Releasing the hold lets the load complete and the new scene activate.
            async.allowSceneActivation = true;
            if (ad != null)
            {
                ad.OnCloseCallBack -= OnAdClosed;
                ad.OnFailCallBack -= OnAdFailClosed;
            }
        }
        #endregion

        #region Fake Loading
        private void ShowAdInvoked(bool showLoadingScreen)
        {
            // Example: with lastAd at 100, an ad is tried only once realtimeSinceStartup passes
            // 140. Since lastAd starts at 0, the first ad needs 40 s since startup.
            if (lastAd + 40f < Time.realtimeSinceStartup)
            {
                if (ad != null)
                {

                    if (BlackOverLay != null) BlackOverLay.SetActive(true);

                    // Only when no loading screen is wanted does the ad's close or failure lead to
                    // OnFakeLoadClose and then SafetyClose.
                    if (!showLoadingScreen)
                    {
                        ad.OnCloseCallBack += OnFakeLoadClose;
                        ad.OnFailCallBack += OnFakeLoadClose;
                    }

                    ad.Show();
                }
                // The cooldown restarts even when there is no ad wrapper.
                SetAdCooldown();
            }
        }

        public void SetAdCooldown()
        {
            lastAd = Time.realtimeSinceStartup;
        }

        void Update()
        {
        }

        public void LoadFake(bool showLoadingScreen)
        {
            ShowLoadingScreen();
            ShowAdInvoked(showLoadingScreen);
        }

        private void OnFakeLoadAndFailed()
        {
            Debug.Log("FAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAIL");
            UnscaledInvoke("SafetyClose", SceneDelay);
            if (ad != null)
            {
                ad.ClearCloseCallBack();
                ad.ClearFailCallBack();
            }
            isFakeLoading = false;
            if (OnAdClosedEvent != null)
                OnAdClosedEvent.Invoke();
        }

        private void OnFakeLoadClose()
        {
            isFakeLoading = false;
            if (OnAdClosedEvent != null) OnAdClosedEvent.Invoke();
            // Waits 0.1 real seconds before hiding the overlays and restoring time.
            UnscaledInvoke("SafetyClose", 0.1f);
        }

        public void SafetyClose()
        {
            Debug.Log("SafetyClose");
            OverLay.SetActive(false);
            BlackOverLay.SetActive(false);
            // Restores time in case LoadingReady or the ad break left it at 0.
            Time.timeScale = 1;
            if (ad != null)
            {
                // Clearing removes all subscribers, including Load's OnAdClosed and OnAdFailClosed
                // if they are still attached.
                ad.ClearCloseCallBack();
                ad.ClearFailCallBack();
            }
            if (HeyzapHandler.Instance != null) HeyzapHandler.Instance.HideBannerAd();
            if (OnSafetyCloseEvent != null) OnSafetyCloseEvent.Invoke();
        }
        #endregion

        #region Unscaletime
        /// <summary>
        /// Relies on SendMessage, so functionName must name a method on a component of this
        /// GameObject; private methods such as ShowScene are reached too.
        /// </summary>
        public void UnscaledInvoke(string functionName, float delay)
        {
            StartCoroutine(InvokeRealTimeHelper(functionName, delay));
        }

        IEnumerator InvokeRealTimeHelper(string functionName, float delay)
        {
            float timeElapsed = 0;
            // With a delay of 0 the loop is skipped and the message is sent during StartCoroutine
            // itself, before UnscaledInvoke returns.
            while (timeElapsed < delay)
            {
                // unscaledDeltaTime keeps counting while timeScale is 0. For example, a 0.5 s
                // delay at 60 frames per second takes about 30 frames.
                timeElapsed += Time.unscaledDeltaTime;
                yield return null;
            }
            SendMessage(functionName);
        }
        #endregion
    }

}
