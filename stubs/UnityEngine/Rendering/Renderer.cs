// A stand-in for the Unity engine's rendering module, written from this project's callers.
namespace UnityEngine
{
    /// Keeps its materials and whether it is shown; draws nothing.
    public class Renderer : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private Material[] m_Materials = new Material[0];

        private bool m_OwnsMaterial;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set
            {
                if (m_Materials.Length == 0)
                {
                    m_Materials = new Material[1];
                }
                m_Materials[0] = value;
                m_OwnsMaterial = false;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set
            {
                m_Materials = value != null ? (Material[])value.Clone() : new Material[0];
                m_OwnsMaterial = false;
            }
        }

        /// This renderer's own copy of its first material, made on first use.
        public Material material
        {
            get
            {
                if (!m_OwnsMaterial)
                {
                    Material l_Shared = sharedMaterial;
                    Material l_Copy = l_Shared != null ? new Material(l_Shared) : new Material();
                    l_Copy.name = (l_Shared != null ? l_Shared.name : "Default-Material") + " (Instance)";
                    sharedMaterial = l_Copy;
                    m_OwnsMaterial = true;
                }
                return m_Materials[0];
            }
            set
            {
                sharedMaterial = value;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private Color m_Color = Color.white;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        public Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }
    }

    public class TrailRenderer : Renderer
    {
    }
}
