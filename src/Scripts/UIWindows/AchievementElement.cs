/*
 * One row of an achievement-style list: three labels set as plain text, plus an unlocked marker.
 */
using TMPro;
using UnityEngine;

public class AchievementElement : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI m_NameLabel = null;
    [SerializeField] private TextMeshProUGUI m_DescriptionLabel = null;
    [SerializeField] private TextMeshProUGUI m_ValueLabel = null;
    [SerializeField] private GameObject m_UnlockedGO = null;

    public void Setup(string i_Name, string i_Description, string i_Value, bool i_IsUnlocked)
    {
        // Null strings are passed on as empty ones.
        LocalizationManager.LocalizeCustom(m_NameLabel, i_Name ?? "");
        LocalizationManager.LocalizeCustom(m_DescriptionLabel, i_Description ?? "");
        LocalizationManager.LocalizeCustom(m_ValueLabel, i_Value ?? "");

        m_UnlockedGO.SetActive(i_IsUnlocked);
        // Locked rows keep the marker hidden and show the name greyed in the scheme's unselected
        // colour.
        m_NameLabel.color = i_IsUnlocked ? Color.white : AT.ColorScheme.UIUnselectedColor;
    }
}
