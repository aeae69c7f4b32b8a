/*
 * Requests an ad type from AdsHandler and reports how the showing ends through a fail event and a
 * close event, with a timeout as a fallback. Show resets state and starts the timer. For AdMob,
 * UnityAds, InHouse and Hezap, it routes the handler's continue and failed callbacks to OnClose
 * and OnFail. A failure sets the error flag and raises OnFailCallBack before closing, so
 * OnCloseCallBack fires only when the error flag is still clear. If no callback stops the timer
 * within timeoutLength seconds, Update calls Timeout, which also closes.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;

public class ShowMediatedAdOnLoad : MonoBehaviour, IShowAd
{
    bool firstRun = true;
    bool refFound = false;
    bool error = false;
    bool isPreLoad = false;
    AdType adType;

    bool timeoutRunning = false;
    float timeoutTimer = 0;
    public float timeoutLength;

    public event Action OnFailCallBack;
    public event Action OnCloseCallBack;

    private void Update()
    {
        if (!timeoutRunning)
        {
            return;
        }
        // Unscaled time keeps the timeout counting even when Time.timeScale is zero.
        timeoutTimer += Time.unscaledDeltaTime;
        if (timeoutTimer > timeoutLength)
        {
            Timeout();
            timeoutRunning = false;
            timeoutTimer = 0;
        }
    }
    void DebugLog(string message)
    {
        Debug.Log(string.Format("{0} : {1}", this, message));
    }
    public void Show()
    {
        timeoutRunning = true;
        timeoutTimer = 0;
        // Clearing the flag from an earlier failed showing keeps OnClose from suppressing the
        // close event this time.
        error = false;
        adType = AdsHandler.Instance.LoadAd();
        DebugLog("Show - AdType : " + adType);
        switch (adType)
        {
            case AdType.AdMob:
                AdsHandler.Instance.onContinue = OnClose;
                AdsHandler.Instance.handleFailed = OnFail;
                break;
            case AdType.UnityAds:
                AdsHandler.Instance.onContinue = OnClose;
                AdsHandler.Instance.handleFailed = OnFail;
                break;
            case AdType.InHouse:
                AdsHandler.Instance.onContinue = OnClose;
                AdsHandler.Instance.handleFailed = OnFail;
                break;
            case AdType.FaceBook:
                // FaceBook, PageAd and None hook no handler callbacks, so they rely on the timeout
                // to close.
                break;
            case AdType.PageAd:
                break;
            case AdType.None:
                break;
            case AdType.Hezap:
                AdsHandler.Instance.onContinue = OnClose;
                AdsHandler.Instance.handleFailed = OnFail;
                break;
            default:
                break;
        }
    }
    void OnFail()
    {
        OnError();
    }
    /// <summary>
    /// The error flag is set before closing, so OnClose skips the close event; the fail event is
    /// raised first.
    /// </summary>
    void OnError(string err = "")
    {
        error = true;
        if (OnFailCallBack != null)
        {
            OnFailCallBack();
        }
        OnClose();
    }
    void OnClose()
    {
        timeoutRunning = false;
        timeoutTimer = 0;
        switch (adType)
        {
            case AdType.AdMob:
            case AdType.UnityAds:
            case AdType.InHouse:
            case AdType.Hezap:
                // The types that hooked the handler callbacks unhook them, so a late report from
                // the handler cannot close or fail this ad again.
                AdsHandler.Instance.onContinue = null;
                AdsHandler.Instance.handleFailed = null;
                break;
            case AdType.FaceBook:
                break;
            case AdType.PageAd:
                break;
            case AdType.None:
                break;
            default:
                break;
        }
        if (!error && OnCloseCallBack != null)
        {
            OnCloseCallBack();
        }
    }

    public void Timeout()
    {
        switch (adType)
        {
            case AdType.AdMob:
                break;
            case AdType.UnityAds:
                break;
            case AdType.InHouse:
                // When an InHouse ad times out, Time.timeScale is set back to 1 before closing.
                Time.timeScale = 1;
                break;
            case AdType.FaceBook:
                break;
            case AdType.PageAd:
                break;
            case AdType.None:
                break;
            default:
                break;
        }
        OnClose();
    }

    public void Preload()
    {}

    void OnReceive()
    {}

    public void ClearFailCallBack()
    {
        OnFailCallBack = null;
    }

    public void ClearCloseCallBack()
    {
        OnCloseCallBack = null;
    }

    /// <summary>
    /// Raises the close event directly, without unhooking the handler, stopping the timer or
    /// checking the error flag.
    /// </summary>
    public void InvokeClose()
    {
        OnCloseCallBack();
    }
}
