/*
 * A base Graphic for full-screen menu background effects that draws with a material built lazily
 * from Shader. The material is created on first read and destroyed when the graphic is disabled,
 * so the next read after re-enabling builds a fresh one.
 */
using UnityEngine;
using UnityEngine.UI;

namespace WelbeVel.UI
{
    /// <summary>
    /// BaseClass for Menu background effects
    /// </summary>
    public abstract class MenuScreenEffectBase : Graphic
    {
        public Shader Shader;

        public override Material material
        {
            get
            {
                // Reuses m_Material when it already holds one; otherwise it builds one from
                // Shader, and DontSave keeps it out of saved scenes.
                if (m_Material == null)
                {
                    m_Material = new Material(Shader);
                    m_Material.hideFlags = HideFlags.DontSave;
                }

                return m_Material;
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
        /// Stretches the rect over its parent: full anchors, zero sizeDelta and offset, unit scale
        /// and no rotation.
        /// </summary>
        public void FillScreen()
        {
            if (rectTransform == null)
                return;

            rectTransform.localScale = Vector3.one;
            rectTransform.localRotation = Quaternion.identity;

            rectTransform.anchorMin = Vector2.zero;
            rectTransform.anchorMax = Vector2.one;
            rectTransform.pivot = Vector2.zero;
            rectTransform.sizeDelta = Vector2.zero;

            rectTransform.anchoredPosition = Vector2.zero;
            rectTransform.anchoredPosition3D = Vector3.zero;
        }
    }
}
