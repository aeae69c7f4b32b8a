using System;

/// <summary>
/// An ad shown between scenes; it reports its end through the close or the fail callback.
/// </summary>
public interface IShowAd
{
    event Action OnFailCallBack;
    event Action OnCloseCallBack;

    void Show();
    void ClearFailCallBack();
    void ClearCloseCallBack();
}
