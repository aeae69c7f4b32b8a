// Stand-in for the Unity engine's renderers, materials, shaders, meshes, textures, sprites, cloth and quality settings: they hold state, nothing is drawn (engine host, not rebuilt).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
    }

    public class Material : Object
    {
        private readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
        private readonly Dictionary<string, Vector2> m_Offsets = new Dictionary<string, Vector2>();
        private readonly Dictionary<string, Vector4> m_Vectors = new Dictionary<string, Vector4>();

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            foreach (var p in source.m_Floats) m_Floats[p.Key] = p.Value;
            foreach (var p in source.m_Colors) m_Colors[p.Key] = p.Value;
            foreach (var p in source.m_Textures) m_Textures[p.Key] = p.Value;
            foreach (var p in source.m_Offsets) m_Offsets[p.Key] = p.Value;
            foreach (var p in source.m_Vectors) m_Vectors[p.Key] = p.Value;
        }

        public Shader shader { get; }

        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }

        public void SetFloat(string name, float value) { m_Floats[name] = value; }
        /// <summary>
        /// An unset name gives 0 here, and the other getters give their zero value or null; a Unity
        /// material made from a shader reads that shader's default for any property it declares.
        /// </summary>
        public float GetFloat(string name) { float v; return m_Floats.TryGetValue(name, out v) ? v : 0f; }
        public void SetColor(string name, Color value) { m_Colors[name] = value; }
        public Color GetColor(string name) { Color v; return m_Colors.TryGetValue(name, out v) ? v : default(Color); }
        public void SetTexture(string name, Texture value) { m_Textures[name] = value; }
        public Texture GetTexture(string name) { Texture v; return m_Textures.TryGetValue(name, out v) ? v : null; }
        public void SetTextureOffset(string name, Vector2 value) { m_Offsets[name] = value; }
        public Vector2 GetTextureOffset(string name) { Vector2 v; return m_Offsets.TryGetValue(name, out v) ? v : Vector2.zero; }
        public void SetVector(string name, Vector4 value) { m_Vectors[name] = value; }
        public Vector4 GetVector(string name) { Vector4 v; return m_Vectors.TryGetValue(name, out v) ? v : default(Vector4); }
        /// <summary>
        /// This stub does not record keywords, so the copy constructor has none to carry over;
        /// Unity keeps enabled keywords on the material.
        /// </summary>
        public void EnableKeyword(string keyword) { }
    }

    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
    }

    public sealed class Sprite : Object
    {
    }

    public sealed class Mesh : Object
    {
        private Vector3[] m_Vertices = new Vector3[0];
        private Vector3[] m_Normals = new Vector3[0];
        private Vector2[] m_UV = new Vector2[0];
        private int[] m_Triangles = new int[0];

        // Like Unity, the arrays are handed out and taken in as copies.
        public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = (Vector3[])value.Clone(); } }
        /// <summary>
        /// Here normals, uv and triangles can only be read and stay empty, while Unity also lets
        /// them be set.
        /// </summary>
        public Vector3[] normals { get { return (Vector3[])m_Normals.Clone(); } }
        public Vector2[] uv { get { return (Vector2[])m_UV.Clone(); } }
        public int[] triangles { get { return (int[])m_Triangles.Clone(); } }
        public Bounds bounds { get; set; }

        public void RecalculateBounds()
        {
            Bounds b = new Bounds(m_Vertices.Length > 0 ? m_Vertices[0] : Vector3.zero, Vector3.zero);
            foreach (Vector3 v in m_Vertices) b.Encapsulate(v);
            bounds = b;
        }
    }

    public class Renderer : Component
    {
        private Material[] m_SharedMaterials = new Material[0];
        private bool m_Instanced;

        public Material sharedMaterial
        {
            get { return m_SharedMaterials.Length > 0 ? m_SharedMaterials[0] : null; }
            set
            {
                if (m_SharedMaterials.Length == 0) m_SharedMaterials = new Material[1];
                m_SharedMaterials[0] = value;
                m_Instanced = false;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_SharedMaterials.Clone(); }
            set { m_SharedMaterials = (Material[])value.Clone(); m_Instanced = false; }
        }

        // The first read gives this renderer its own copies of its materials, as Unity does.
        public Material material
        {
            get
            {
                if (!m_Instanced)
                {
                    for (int i = 0; i < m_SharedMaterials.Length; i++)
                    {
                        if (m_SharedMaterials[i] != null) m_SharedMaterials[i] = new Material(m_SharedMaterials[i]);
                    }
                    m_Instanced = true;
                }
                return sharedMaterial;
            }
            set { sharedMaterial = value; m_Instanced = true; }
        }

        // No mesh is ever given to a renderer here, so its world bounds are a point at its position.
        public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public static class DynamicGI
    {
        // No global illumination is computed, so the emissive colour has nowhere to go.
        public static void SetEmissive(Renderer renderer, Color color)
        {
        }
    }

    public sealed class Cloth : Component
    {
        public bool enabled { get; set; } = true;
        public Vector3 externalAcceleration { get; set; }
        public Vector3 randomAcceleration { get; set; }
    }

    public static class QualitySettings
    {
        /// <summary>
        /// Any number is stored here; Unity accepts only 0, 2, 4 or 8 and rounds other values down
        /// to the nearest of these.
        /// </summary>
        public static int antiAliasing { get; set; }
        public static int masterTextureLimit { get; set; }
    }
}
