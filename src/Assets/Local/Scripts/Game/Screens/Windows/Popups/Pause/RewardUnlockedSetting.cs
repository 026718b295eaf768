/*
 * Displays an unlocked setting as a title and a value, both already-resolved strings that Setup
 * sets as custom text.
 */
using UnityEngine;
using TMPro;

public class RewardUnlockedSetting : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI m_TitleLabel = null;

    [SerializeField]
    private TextMeshProUGUI m_ValueLabel = null;

    public void Setup(string i_Title, string i_Value)
    {
        LocalizationManager.LocalizeCustom(m_TitleLabel, i_Title);
        LocalizationManager.LocalizeCustom(m_ValueLabel, i_Value);
    }
}
