// Stand-in for UnityEngine.Renderer, MeshRenderer, SkinnedMeshRenderer and Rendering.ShadowCastingMode: plain state, nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material[] m_Materials = new Material[0];
        [SerializeField] Rendering.ShadowCastingMode m_ShadowCastingMode = Rendering.ShadowCastingMode.On;
        [SerializeField] bool m_ReceiveShadows = true;
        readonly HashSet<Material> m_Owned = new HashSet<Material>();

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public Rendering.ShadowCastingMode shadowCastingMode { get { return m_ShadowCastingMode; } set { m_ShadowCastingMode = value; } }
        public bool receiveShadows { get { return m_ReceiveShadows; } set { m_ReceiveShadows = value; } }

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        // As in Unity, reading material gives this renderer its own copy of the shared one.
        public Material material
        {
            get { return m_Materials.Length > 0 ? Own(0) : null; }
            set { sharedMaterial = value; }
        }

        public Material[] materials
        {
            get { for (int i = 0; i < m_Materials.Length; i++) Own(i); return sharedMaterials; }
            set { sharedMaterials = value; }
        }

        Material Own(int i)
        {
            Material m = m_Materials[i];
            if (ReferenceEquals(m, null) || m_Owned.Contains(m)) return m;
            Material copy = new Material(m);
            copy.name = m.name + " (Instance)";
            m_Owned.Add(copy);
            return m_Materials[i] = copy;
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer { }
}
