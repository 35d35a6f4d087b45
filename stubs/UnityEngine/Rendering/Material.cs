// Stand-in for UnityEngine.Material, Shader and Sprite: colours and texture placement kept as plain state.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        // Stable per name (FNV-1a), whatever the order of calls.
        public static int PropertyToID(string name)
        {
            uint h = 2166136261;
            foreach (char c in name) { h ^= c; h *= 16777619; }
            return (int)h;
        }
    }

    public class Material : Object
    {
        static readonly int ColorId = Shader.PropertyToID("_Color");
        static readonly int MainTexId = Shader.PropertyToID("_MainTex");

        [SerializeField] Vector2 m_Offset = Vector2.zero;
        [SerializeField] Vector2 m_Scale = new Vector2(1, 1);
        [SerializeField] List<ColorProperty> m_Colors = new List<ColorProperty>();

        [Serializable]
        struct ColorProperty { public int id; public Color value; }

        public Material() { SetColor(ColorId, Color.white); }

        public Material(Material source)
        {
            m_Offset = source.m_Offset;
            m_Scale = source.m_Scale;
            m_Colors = new List<ColorProperty>(source.m_Colors);
            name = source.name;
        }

        public Color color { get { return GetColor(ColorId); } set { SetColor(ColorId, value); } }
        public Vector2 mainTextureOffset { get { return m_Offset; } set { m_Offset = value; } }
        public Vector2 mainTextureScale { get { return m_Scale; } set { m_Scale = value; } }

        /// <summary>
        /// Unity asks the shader, so a property it declares counts even while unset; here only
        /// _MainTex and colours already set count.
        /// </summary>
        public bool HasProperty(int nameID) { return nameID == MainTexId || m_Colors.Exists(p => p.id == nameID); }
        public bool HasProperty(string name) { return HasProperty(Shader.PropertyToID(name)); }

        public Color GetColor(int nameID)
        {
            int i = m_Colors.FindIndex(p => p.id == nameID);
            return i >= 0 ? m_Colors[i].value : Color.clear;
        }

        public Color GetColor(string name) { return GetColor(Shader.PropertyToID(name)); }
        public void SetColor(int nameID, Color value)
        {
            // Copy on write, so a shallow Instantiate copy never shares a change.
            m_Colors = new List<ColorProperty>(m_Colors);
            m_Colors.RemoveAll(p => p.id == nameID);
            m_Colors.Add(new ColorProperty { id = nameID, value = value });
        }
        public void SetColor(string name, Color value) { SetColor(Shader.PropertyToID(name), value); }
    }

    public class Sprite : Object { }
}
