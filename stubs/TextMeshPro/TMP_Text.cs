// A stand-in for TMPro.TMP_Text, written from this project's callers.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    // Draws nothing: keeps its text, font and material.
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";
        [SerializeField] protected TMP_FontAsset m_fontAsset;
        [SerializeField] protected Material m_sharedMaterial;

        public virtual string text
        {
            get { return m_text; }
            set { m_text = value; }
        }

        public TMP_FontAsset font
        {
            get { return m_fontAsset; }
            set { m_fontAsset = value; }
        }

        // Without a material of its own, the text uses its font's.
        public Material fontSharedMaterial
        {
            get
            {
                if (m_sharedMaterial == null && m_fontAsset != null)
                {
                    return m_fontAsset.material;
                }
                return m_sharedMaterial;
            }
            set { m_sharedMaterial = value; }
        }
    }
}
