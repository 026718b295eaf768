// A stand-in for the Unity engine's rendering module, written from this project's callers.
using System.Collections.Generic;

namespace UnityEngine
{
    /// Keeps the colours set on it; draws nothing.
    public class Material : Object
    {
        private const string k_MainColor = "_Color";

        private readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();

        public Material()
        {
        }

        /// <summary>
        /// Copies only the name, main texture, texture offset and colours, whereas Unity's copy
        /// constructor copies the shader and every property.
        /// </summary>
        public Material(Material source)
        {
            name = source.name;
            mainTexture = source.mainTexture;
            mainTextureOffset = source.mainTextureOffset;
            foreach (KeyValuePair<string, Color> l_Pair in source.m_Colors)
            {
                m_Colors[l_Pair.Key] = l_Pair.Value;
            }
        }

        public Color color
        {
            get { return GetColor(k_MainColor); }
            set { SetColor(k_MainColor, value); }
        }

        public Texture mainTexture { get; set; }

        public Vector2 mainTextureOffset { get; set; }

        public void SetColor(string name, Color value)
        {
            m_Colors[name] = value;
        }

        public Color GetColor(string name)
        {
            return m_Colors.TryGetValue(name, out Color l_Color) ? l_Color : Color.white;
        }
    }
}
