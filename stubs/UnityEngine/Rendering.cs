// Stand-in for the Unity engine's renderers, meshes, cameras and lights. Nothing is drawn: each keeps
// the values the scripts set (colors, sprites, materials, sizes) for whoever reads them back.
using System.Linq;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material[] m_Materials = new Material[0];
        [SerializeField] int m_SortingOrder;
        bool m_instanced;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }

        /// <summary>The renderer's own copy of its first material, made the first time it is asked for, as in Unity.</summary>
        public Material material
        {
            get
            {
                if (!m_instanced)
                {
                    if (m_Materials.Length == 0) m_Materials = new[] { new Material(Shader.Find("Standard")) };
                    m_Materials = m_Materials.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray();
                    m_instanced = true;
                }
                return m_Materials[0];
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] Color m_Color = Color.white;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public Color color { get { return m_Color; } set { m_Color = value; } }
    }

    public class MeshRenderer : Renderer { }

    public sealed class Mesh : Object
    {
        public Vector2[] uv { get; set; } = new Vector2[0];
        internal Mesh Copy() { return new Mesh { name = name, uv = (Vector2[])uv.Clone() }; }
    }

    public sealed class MeshFilter : Component
    {
        [SerializeField] Mesh m_Mesh;
        bool m_instanced;

        /// <summary>The filter's own copy of its mesh, made the first time it is asked for, as in Unity.</summary>
        public Mesh mesh
        {
            get
            {
                if (!m_instanced) { m_Mesh = m_Mesh == null ? new Mesh() : m_Mesh.Copy(); m_instanced = true; }
                return m_Mesh;
            }
        }
    }

    public sealed class Camera : Behaviour
    {
        [SerializeField] float m_OrthographicSize = 5f;
        [SerializeField] float m_Depth;

        /// <summary>The first enabled camera tagged MainCamera, the lowest depth first.</summary>
        public static Camera main
        {
            get { return FindObjectsOfType<Camera>().Where(c => c.enabled).OrderBy(c => c.m_Depth).FirstOrDefault(c => c.CompareTag("MainCamera")); }
        }

        public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
    }

    public sealed class Light : Behaviour
    {
        [SerializeField] float m_Intensity = 1f;

        public float intensity { get { return m_Intensity; } set { m_Intensity = Mathf.Max(0f, value); } }
    }
}
