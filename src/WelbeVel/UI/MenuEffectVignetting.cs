/*
 * A vignette background graphic that sends its colour and an eased intensity to the shader,
 * updating the material whenever Intensity is set.
 */
using UnityEngine;

namespace WelbeVel.UI
{
    /// <summary>
    /// Menu background effect
    /// </summary>
    public class MenuEffectVignetting : MenuScreenEffectBase
    {
        [SerializeField]
        protected float intensity;

        public virtual float Intensity
        {
            get { return intensity; }
            set
            {
                intensity = value;
                UpdateMaterial();
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            if (m_Material != null)
            {
                DestroyImmediate(m_Material);
            }
        }


        /// <summary>
        /// Cubic ease-out, c * ((t/d - 1)^3 + 1) + b.
        /// </summary>
        protected float EaseOut(float t, float b, float c, float d)
        {
            float num = c;
            float num2 = t / d - 1f;
            t = num2;
            return num * (num2 * t * t + 1f) + b;
        }
        protected override void UpdateMaterial()
        {
            base.UpdateMaterial();
            if (material == null)
                return;

            material.SetColor("_Color", color);

            // With b 0, c 1 and d 1, intensity 0.5 gives pow 0.875 and sends 1/0.125 - 1 = 7.
            // Intensity 0 sends 0, and the value grows without bound as intensity nears 1.
            float pow = EaseOut(intensity, 0, 1, 1f);
            material.SetFloat("_Intensity", 1f / (1f - pow) - 1f);
        }
    }
}
