// Small working replacement of DOTween's static entry points DOTween and DOVirtual (third-party asset).
using DG.Tweening.Core;

namespace DG.Tweening
{
    public static class DOTween
    {
        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return ShortcutExtensions.Make(null, duration, () => getter(), v => setter(v), endValue, ShortcutExtensions.F);
        }

        public static int KillAll()
        {
            return TweenManager.KillAll();
        }
    }

    public static class DOVirtual
    {
        public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate)
        {
            return new Tweener(duration, null, null, t => onVirtualUpdate(t == 1 ? to : from + (to - from) * t));
        }

        /// <summary>Calls the callback after delay seconds, in unscaled time unless ignoreTimeScale is false.</summary>
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            return new Tweener(delay, null, null, null).SetUpdate(ignoreTimeScale).SetEase(Ease.Linear).OnComplete(callback);
        }
    }
}
