using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace WelbeVel.ShaderFx
{
    /// <summary>
    /// Wave overlay drawn by the material of this object's Graphic: background colour, wave alpha
    /// and wave scale are shader properties that these calls tween.
    /// </summary>
    public class WaveFx : MonoBehaviour
    {
        public Color DefaultBackground = new Color(0f, 0f, 0f, 0.5f);

        protected Material _material;
        protected Color _background;
        protected float _alpha;
        protected float _scale;

        protected Tween _fadeTween;
        protected Tween _alphaTween;
        protected Tween _scaleTween;

        protected virtual void Awake()
        {
            Graphic graphic = GetComponent<Graphic>();
            if (graphic != null)
            {
                _material = graphic.material;
            }

            Reset();
        }

        /// <summary>
        /// Tweens the background alpha to alpha over the given milliseconds.
        /// </summary>
        public void Fade(float alpha, float milliseconds)
        {
            Kill(_fadeTween);
            _fadeTween = DOTween.To(() => _background.a, x => { _background.a = x; Apply(); }, alpha, milliseconds / 1000f);
        }

        /// <summary>
        /// Tweens the wave's own alpha over duration seconds.
        /// </summary>
        public Tween FadeAlpha(float alpha, float duration)
        {
            Kill(_alphaTween);
            _alphaTween = DOTween.To(() => _alpha, x => { _alpha = x; Apply(); }, alpha, duration);
            return _alphaTween;
        }

        public Tween TweenScale(float scale, float duration)
        {
            Kill(_scaleTween);
            _scaleTween = DOTween.To(() => _scale, x => { _scale = x; Apply(); }, scale, duration);
            return _scaleTween;
        }

        /// <summary>
        /// Stops all tweens and returns to the default background with no wave.
        /// </summary>
        public void Reset()
        {
            Kill(_fadeTween);
            Kill(_alphaTween);
            Kill(_scaleTween);

            _background = DefaultBackground;
            _alpha = 0f;
            _scale = 0f;
            Apply();
        }

        protected void Apply()
        {
            if (_material == null)
            {
                return;
            }

            _material.SetColor("_BackgroundColor", _background);
            _material.SetFloat("_Alpha", _alpha);
            _material.SetFloat("_Scale", _scale);
        }

        protected static void Kill(Tween tween)
        {
            if (tween != null)
            {
                tween.Kill();
            }
        }
    }
}
