/*
 * Wraps the shared ads handler as an IShowAd. Show points the handler's continue and failure hooks
 * at this object and asks it to load an ad, and the outcome comes back through OnClose or OnError.
 * With no handler, or with ads switched off, Show reports a close at once. A failure raises
 * OnFailCallBack and then clears the hooks without raising OnCloseCallBack. OnCloseCallBack is
 * emptied after it fires, so subscribers must register again for each ad.
 */
using UnityEngine;
using System;
using System.IO;
using System.Net;

public class ShowAdWhenLoaded : MonoBehaviour, IShowAd
{
    private bool firstRun = true;
    private bool refFound;
    private bool error;

    private bool isPreLoad = false;

    private void Awake()
    {
    }

    // Use this for initialization
    void Start()
    {
        if (firstRun)
        {
            firstRun = false;
        }

    }

    #region Fake Load

    public void Show()
    {
        // Reset here so that a failure from an earlier ad does not suppress the close callback for
        // this one.
        error = false;

        if (AdsHandler.Instance == null || AdsHandler.Instance.NoAds)
        {
            OnClose();
            return;
        }

        if (AdsHandler.Instance != null)
        {
            // These are plain assignments, so they replace whatever hooks the handler held before.
            AdsHandler.Instance.onContinue = OnClose;
            AdsHandler.Instance.handleFailed = OnError;

            AdsHandler.Instance.LoadAd();
        }

        isPreLoad = false;
    }

    private void OnError()
    {
        // Set before OnClose so that OnClose skips the close callback; a failed ad raises only
        // OnFailCallBack.
        error = true;
        if (OnFailCallBack != null) OnFailCallBack();
        OnClose();
    }

    private void OnClose()
    {
        if (AdsHandler.Instance != null)
        {
            // Cleared so that later signals from the handler no longer call back into this object.
            AdsHandler.Instance.onContinue = null;
            AdsHandler.Instance.handleFailed = null;
        }

        if (!error && OnCloseCallBack != null)
        {
            OnCloseCallBack();
            // Emptied after firing, so the next Show needs fresh subscribers.
            OnCloseCallBack = null;
        }
    }

    private bool HasInternetConnection()
    {
        WebClient wc = null;
        Stream stream = null;

        try
        {
            wc = new WebClient();
            stream = wc.OpenRead("http://www.google.com");

            Debug.Log("Internet Available");

            return true;
        }
        catch (WebException e)
        {
            Debug.Log(e);
            return false;
        }
        finally
        {
            if (wc != null)
            {
                wc.Dispose();
            }

            if (stream != null)
            {
                stream.Dispose();
            }
        }
    }

    #endregion

    public event Action OnFailCallBack;
    public event Action OnCloseCallBack;

    public void Preload()
    {
    }

    private void OnReceive()
    {
        isPreLoad = true;
    }

    /// <summary>
    /// Drops every subscriber at once, including ones added by other objects.
    /// </summary>
    public void ClearFailCallBack()
    {
        OnFailCallBack = null;
    }

    public void ClearCloseCallBack()
    {
        OnCloseCallBack = null;
    }

    public void InvokeClose()
    {
    }
}
