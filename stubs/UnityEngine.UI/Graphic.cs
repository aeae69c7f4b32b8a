// Stand-in for the Unity engine's UI Graphic, Text, Image, RawImage and VertexHelper (engine host, not rebuilt).
using System.Collections;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] protected Material m_Material;
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;
        private CanvasRenderer m_CanvasRenderer;
        private Coroutine m_ColorFade;

        /// <summary>
        /// Setting color here only stores it; Unity's Graphic also marks its vertices dirty when
        /// the colour actually changes.
        /// </summary>
        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
        /// <summary>
        /// Returns m_Material as it stands, null included; Unity's Graphic falls back to its
        /// default material when none is set.
        /// </summary>
        public virtual Material material { get { return m_Material; } }

        public RectTransform rectTransform { get { return GetComponent<RectTransform>(); } }

        public CanvasRenderer canvasRenderer
        {
            get
            {
                if (m_CanvasRenderer == null)
                {
                    m_CanvasRenderer = GetComponent<CanvasRenderer>();
                    if (m_CanvasRenderer == null)
                    {
                        m_CanvasRenderer = gameObject.AddComponent<CanvasRenderer>();
                    }
                }
                return m_CanvasRenderer;
            }
        }

        // Unity applies the material at the canvas rebuild after the graphic is enabled; here it happens at once.
        protected override void OnEnable()
        {
            base.OnEnable();
            UpdateMaterial();
        }

        protected virtual void UpdateMaterial()
        {
            canvasRenderer.SetMaterial(material, null);
        }

        // Fades the canvas renderer's colour (not color) to targetColor over duration seconds.
        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
        {
            Color from = canvasRenderer.GetColor();
            if (!useAlpha)
            {
                targetColor.a = from.a;
            }
            if (m_ColorFade != null)
            {
                StopCoroutine(m_ColorFade);
                m_ColorFade = null;
            }
            if (duration <= 0f || !gameObject.activeInHierarchy)
            {
                canvasRenderer.SetColor(targetColor);
                return;
            }
            m_ColorFade = StartCoroutine(ColorFade(from, targetColor, duration, ignoreTimeScale));
        }

        private IEnumerator ColorFade(Color from, Color to, float duration, bool ignoreTimeScale)
        {
            float t = 0f;
            while (t < duration)
            {
                t += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
                canvasRenderer.SetColor(Color.Lerp(from, to, Mathf.Clamp01(t / duration)));
                yield return null;
            }
            m_ColorFade = null;
        }

        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
        }
    }

    public class Text : Graphic
    {
        [SerializeField] protected string m_Text = string.Empty;

        public virtual string text { get { return m_Text; } set { m_Text = value ?? string.Empty; } }
    }

    public class Image : Graphic
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private float m_FillAmount = 1f;
        [SerializeField] private bool m_FillClockwise = true;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
        public bool fillClockwise { get { return m_FillClockwise; } set { m_FillClockwise = value; } }
    }

    public class RawImage : Graphic
    {
        [SerializeField] private Texture m_Texture;

        public Texture texture { get { return m_Texture; } set { m_Texture = value; } }
    }

    public class VertexHelper
    {
        /// <summary>
        /// Clear, AddVert and AddUIVertexTriangleStream keep nothing in this stub, so a mesh filled
        /// through them stays empty; Unity's VertexHelper stores the vertices and indices it is
        /// given.
        /// </summary>
        public void Clear()
        {
        }

        public void AddVert(UIVertex v)
        {
        }

        public void AddUIVertexTriangleStream(System.Collections.Generic.List<UIVertex> verts)
        {
        }
    }
}
