/*
 * Sets a Text's string and shakes this object's transform with DOTween. It remembers the local
 * position from before the shake, so a new shake or disabling the object first kills the running
 * tween and snaps back there.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace WelbeVel.Effects
{
    /// <summary>
    /// Shows a message and shakes it in place.
    /// </summary>
    public class TextShakeEffect : MonoBehaviour
    {
        public Text Text;
        public float Duration = 0.5f;
        public float Strength = 10f;
        public int Vibrato = 20;

        protected Tween _shake;
        protected Vector3 _startPosition;
        protected bool _hasStartPosition;

        public void SetTextValue(string value)
        {
            if (Text != null)
            {
                Text.text = value;
            }

            // Stopping before the start is recorded keeps a mid-shake offset from becoming the new
            // rest position.
            StopShake();
            _startPosition = transform.localPosition;
            _hasStartPosition = true;
            _shake = transform.DOShakePosition(Duration, Strength, Vibrato, 90f, false);
        }

        protected virtual void OnDisable()
        {
            StopShake();
        }

        /// <summary>
        /// Puts the text back where the shake began.
        /// </summary>
        protected void StopShake()
        {
            if (_shake != null)
            {
                _shake.Kill();
                _shake = null;
            }

            // Without this flag, a stop before any shake had started would move the text to the
            // default zero position.
            if (_hasStartPosition)
            {
                transform.localPosition = _startPosition;
            }
        }
    }
}
