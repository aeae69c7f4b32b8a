// Small working replacement of DOTween's enums and callback delegates (third-party asset).
namespace DG.Tweening
{
    /// <summary>
    /// Only seven of DOTween's eases, so their numeric values differ.
    /// </summary>
    public enum Ease { Unset, Linear, InQuad, OutQuad, OutCubic, InOutQuart, OutBounce }

    public enum LoopType { Restart, Yoyo }

    public enum RotateMode { Fast, FastBeyond360 }

    public enum PathType { Linear, CatmullRom }

    public enum PathMode { Full3D }

    public enum UpdateType { Normal }

    public delegate void TweenCallback();

    public delegate void TweenCallback<in T>(T value);
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);
}
