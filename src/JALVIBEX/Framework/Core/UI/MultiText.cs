/*
 * Keeps several TMP texts showing one string: each Localize or LocalizeCustom call hands the same
 * key or text and format arguments to LocalizationManager for every text in m_Texts, so an empty
 * array does nothing.
 */
using TMPro;
using UnityEngine;

// One label shown by several texts (normal, selected...): they all get the same string.
public class MultiText : MonoBehaviour
{
    [SerializeField]
    private TMP_Text[] m_Texts = new TMP_Text[0];

    public int Length { get { return m_Texts.Length; } }

    /// <summary>
    /// Null when the text at that index is not a T; an index out of range throws.
    /// </summary>
    public T GetTextAssetAt<T>(int i_Index) where T : TMP_Text
    {
        return m_Texts[i_Index] as T;
    }

    public void Localize(LocID i_Key, params string[] i_Formats)
    {
        Localize(i_Key.ToString(), i_Formats);
    }

    public void Localize(string i_Key, params string[] i_Formats)
    {
        for (int i = 0; i < m_Texts.Length; i++)
            LocalizationManager.Localize(m_Texts[i], i_Key, i_Formats);
    }

    public void LocalizeCustom(string i_Text, params string[] i_Formats)
    {
        for (int i = 0; i < m_Texts.Length; i++)
            LocalizationManager.LocalizeCustom(m_Texts[i], i_Text, i_Formats);
    }
}
