// Stand-in for the Unity engine's Canvas, CanvasGroup, CanvasRenderer and UIVertex (engine host, not rebuilt).
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] private float m_Alpha = 1f;

        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
    }

    public sealed class CanvasRenderer : Component
    {
        private Color m_Color = Color.white;

        public Color GetColor() { return m_Color; }
        public void SetColor(Color color) { m_Color = color; }

        /// <summary>
        /// The material and texture are dropped here; Unity's CanvasRenderer uses them for drawing.
        /// </summary>
        public void SetMaterial(Material material, Texture texture)
        {
        }
    }

    public struct UIVertex
    {
        public Vector3 position;
        public Vector3 normal;
        public Vector2 uv0;
    }
}
