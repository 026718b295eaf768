/*
 * Shows a localized title and message on sets of text labels. Awake localizes every title label
 * once, and only when the title ID is not LocID.COUNT and localization is already initialized, so
 * a title left at COUNT stays untouched. SetMessage activates each message label and localizes it
 * with the given ID and format arguments. SetLabelsMaterial swaps the shared font material of
 * every text under the object, inactive ones included.
 */
using JALVIBEX.Attributes;
using TMPro;
using UnityEngine;

public class FeedbackMessage : MonoBehaviour
{
    [Header("Labels")]
    [SerializeField] private TextMeshProUGUI[] m_TitleLabels = new TextMeshProUGUI[0];
    [SerializeField] private TextMeshProUGUI[] m_MessageLabels = new TextMeshProUGUI[0];

    [Header("Localization")]
    [Enum(typeof(LocID), true)]
    [SerializeField] private string m_TitleLocID = LocID.COUNT.ToString();

    private void Awake()
    {
        if (m_TitleLocID != LocID.COUNT.ToString() && LocalizationManager.IsInitialized)
        {
            for (int i = 0; i < m_TitleLabels.Length; i++)
            {
                LocalizationManager.Localize(m_TitleLabels[i], m_TitleLocID);
            }
        }
    }

    public void SetMessage(string i_LocID, params string[] i_Formats)
    {
        for (int i = 0; i < m_MessageLabels.Length; i++)
        {
            m_MessageLabels[i].gameObject.SetActive(true);
            LocalizationManager.Localize(m_MessageLabels[i], i_LocID, i_Formats);
        }
    }

    public void SetLabelsMaterial(Material i_Material)
    {
        TMP_Text[] labels = GetComponentsInChildren<TMP_Text>(true);
        for (int i = 0; i < labels.Length; i++)
        {
            labels[i].fontSharedMaterial = i_Material;
        }
    }
}
