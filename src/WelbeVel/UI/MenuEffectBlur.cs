/*
 * A full-screen blur graphic whose shader receives a tint and an intensity, both scaled by the
 * colour's alpha; setting Intensity pushes the value to the material at once.
 */
using UnityEngine;

namespace WelbeVel.UI
{
    public class MenuEffectBlur : MenuScreenEffectBase
    {
        protected float intensity;

        public float Intensity
        {
            get { return intensity; }
            set
            {
                intensity = value;
                UpdateMaterial();
            }
        }

        protected override void UpdateMaterial()
        {
            base.UpdateMaterial();
            if (material == null)
                return;
            material.SetColor("_Color", Color.Lerp(Color.white, color, color.a));
            // E.g. intensity 4 with color alpha 0.5 sends 2.
            material.SetFloat("_Intensity", intensity * color.a);
        }
    }
}
