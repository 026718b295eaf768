/*
 * Records a TMP text's font and material at Awake and restores them on disable, undoing any later
 * swap. It removes itself if the object has no TMP_Text.
 */
using UnityEngine;
using TMPro;

public class TMPFontReset : MonoBehaviour
{
    private TMP_Text m_TMPro;
    private TMP_FontAsset m_InitialFont;
    private Material m_InitialMaterial;

    private void Awake()
    {
        m_TMPro = GetComponent<TMP_Text>();
        if(m_TMPro == null)
        {
            DestroyImmediate(this);
            return;
        }
        m_InitialFont = m_TMPro.font;
        m_InitialMaterial = m_TMPro.fontSharedMaterial;
    }

    private void OnDisable()
    {
        if(m_TMPro != null)
        {
            m_TMPro.font = m_InitialFont;
            m_TMPro.fontSharedMaterial = m_InitialMaterial;
        }
    }
}
