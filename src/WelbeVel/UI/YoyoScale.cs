/*
 * A button behaviour that makes its target pulse in scale around the size recorded in Ini. The
 * pulse is a cosine of unscaled time, with an amplitude that depends on whether the button is
 * selected. Pointer enter and down stop the pulse and reset fadeTime. Pointer exit resumes the
 * pulse, and fadeTime ramps back to 1 so the target eases into it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;
using UnityEngine.SceneManagement;

namespace WelbeVel.UI
{
    public class YoyoScale : ButtonBehaviour
    {
        protected bool disableScale;

        protected Vector3 defaultScale;
        protected Vector3 scale;

        public Vector3 NormalScale = new Vector3(0.3f, 0.3f, 0.3f);
        public Vector3 SelectedScale = new Vector3(0.1f, 0.1f, 0.1f);

        public float speed = 1f;
        public float fadeInSpeed = .1f;

        protected float fadeTime = 1f;

        public override void Ini()
        {
            // Update pulses around this value; until Ini runs it is zero.
            defaultScale = Target.localScale;
        }
        public Vector3 GetScale()
        {
            if (UIButton.Selected)
                return SelectedScale;
            else
                return NormalScale;
        }
        public override void OnPointerDown(PointerEventData eventData)
        {
            disableScale = true;
            fadeTime = 0f;
        }
        public override void OnPointerEnter(PointerEventData eventData)
        {
            disableScale = true;
            fadeTime = 0f;
        }
        public override void OnPointerExit(PointerEventData eventData)
        {
            disableScale = false;
        }
        public void Update()
        {
            if (Target == null)
                return;

            if (!disableScale && UIButton.Interactable)
            {
                fadeTime += Time.unscaledDeltaTime * fadeInSpeed;
                fadeTime = Mathf.Clamp01(fadeTime);
                // E.g. default scale 1, amplitude 0.3 and speed 1 swing x between 0.7 and 1.3 over
                // about 6.28 seconds.
                scale.x = defaultScale.x + Mathf.Cos(Time.unscaledTime * speed) * GetScale().x;
                scale.y = defaultScale.y + Mathf.Cos(Time.unscaledTime * speed) * GetScale().y;
                scale.z = defaultScale.z + Mathf.Cos(Time.unscaledTime * speed) * GetScale().z;

                // fadeTime rises by fadeInSpeed per second, so 0.1 takes ten seconds to reach 1;
                // after that the target follows the pulse exactly.
                Target.localScale = Vector3.Lerp(Target.localScale, scale, fadeTime);
            }
        }
    }
}
