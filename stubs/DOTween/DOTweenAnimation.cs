// Small working replacement of DOTween's DOTweenAnimation component, as a fade of its target (third-party asset).
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>
    /// Fades target (a CanvasGroup or a Graphic; this GameObject's when unset) from the alpha it has
    /// when the tween is first used to endValueFloat. The tween is made on first use and stays alive to
    /// be replayed.
    /// </summary>
    public class DOTweenAnimation : MonoBehaviour
    {
        public Component target;
        public float duration = 1;
        public float delay;
        public Ease easeType = Ease.OutQuad;
        public float endValueFloat;
        public bool isIndependentUpdate;
        public Tween tween;

        void CreateTween()
        {
            if (tween != null)
                return;
            if (target == null)
                target = GetComponent<CanvasGroup>();
            if (target == null)
                target = GetComponent<Graphic>();
            CanvasGroup group = target as CanvasGroup;
            Graphic graphic = target as Graphic;
            Tweener t = group != null
                ? ShortcutExtensions.Make(target, duration, () => group.alpha, v => group.alpha = v, endValueFloat, ShortcutExtensions.F)
                : ShortcutExtensions.Make(target, duration, () => graphic.color.a, v => { Color c = graphic.color; c.a = v; graphic.color = c; }, endValueFloat, ShortcutExtensions.F);
            t.SetDelay(delay).SetEase(easeType).SetUpdate(isIndependentUpdate);
            t.autoKill = false;
            t.playing = false;
            tween = t;
        }

        public void DORewind()
        {
            CreateTween();
            tween.Rewind();
        }

        public void DOPlayForward()
        {
            CreateTween();
            tween.DoPlay(false);
        }

        public void DOPlayBackwards()
        {
            CreateTween();
            tween.DoPlay(true);
        }
    }
}
