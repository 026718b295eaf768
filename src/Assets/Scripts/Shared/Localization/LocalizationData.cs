/*
 * Asset holding one language's strings and font replacements. GetString looks up a key, turns
 * literal backslash-n pairs into newlines and applies string.Format when arguments are given.
 * Localize and LocalizeCustom then swap the text's font by the override table and assign the
 * result.
 */
using TMPro;
using UnityEngine;

public class LocalizationData : ScriptableObject
{
    /// <summary>
    /// Pairs a source font and material with the ones to use in this language. Matching is done by
    /// asset name, not by reference.
    /// </summary>
    [System.Serializable]
    class FontOverride
    {
        [Header("Source")]
        public TMP_FontAsset m_SourceFontAsset;
        public Material m_SourceMaterialPreset;
        [Header("Target")]
        public TMP_FontAsset m_TargetFontAsset;
        public Material m_TargetMaterialPreset;
    }
    [System.Serializable]
    public class LocDictionary : SerializableDictionary<string, string> { }

    [SerializeField]
    private bool m_IsAvailable;
    [SerializeField]
    private LocDictionary m_LocDictionary = new LocDictionary();
    [SerializeField]
    private FontOverride[] m_FontOverrides;

    public bool IsAvailable => m_IsAvailable;

    /// <summary>
    /// A missing key logs an error and returns the literal N/A instead of throwing. Example: a
    /// stored value "Hi {0}" with format "P1" gives "Hi P1".
    /// </summary>
    public string GetString(string i_Key, params string[] i_Formats)
    {
        if (m_LocDictionary.ContainsKey(i_Key))
        {
            string loc = m_LocDictionary[i_Key].Replace("\\n", "\n");
            if (i_Formats != null && i_Formats.Length != 0)
            {
                return string.Format(loc, i_Formats);
            }
            return loc;
        }

        Debug.LogError("Get String, Key not found => " + i_Key);
        return "N/A";
    }

    public void Localize(TMP_Text i_TMPText, string i_Key, params string[] i_Formats)
    {
        LocalizeCustom(i_TMPText, GetString(i_Key, i_Formats));
    }

    /// <summary>
    /// Formatting happens before newline conversion here, the reverse of GetString. Localize passes
    /// no formats on, so its text is formatted only once.
    /// </summary>
    public void LocalizeCustom(TMP_Text i_TMPText, string i_String, params string[] i_Formats)
    {
        if (i_TMPText == null) return;

        UpdateFont(i_TMPText);

        if (i_Formats != null && i_Formats.Length != 0)
        {
            i_String = string.Format(i_String, i_Formats);
        }

        i_String = i_String.Replace("\\n", "\n");
        i_TMPText.text = i_String;
    }

    public void UpdateFont(TMP_Text i_TMPText, bool i_OnlyMaterial = false)
    {
        // Returns early when the text has no font or the table is empty. Otherwise the first
        // override whose font name and material name both match wins, or whose material name alone
        // matches when i_OnlyMaterial is set.
        if (!i_TMPText.font || m_FontOverrides.Length == 0) return;
        string matName = i_TMPText.fontSharedMaterial.name;
        for (int i = 0; i < m_FontOverrides.Length; ++i)
        {
            if (i_OnlyMaterial)
            {
                if (m_FontOverrides[i].m_SourceMaterialPreset.name.Equals(matName))
                {
                    i_TMPText.fontSharedMaterial = m_FontOverrides[i].m_TargetMaterialPreset;
                    break;
                }
            }
            else if (m_FontOverrides[i].m_SourceFontAsset.name.Equals(i_TMPText.font.name) && m_FontOverrides[i].m_SourceMaterialPreset.name.Equals(matName))
            {
                i_TMPText.font = m_FontOverrides[i].m_TargetFontAsset;
                i_TMPText.fontSharedMaterial = m_FontOverrides[i].m_TargetMaterialPreset;
                break;
            }
        }
    }
}
