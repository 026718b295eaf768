/*
 * Localizes every TMP_Text under this object, inactive ones included, with one inspector-chosen
 * LocID each time it is enabled.
 */
using System;
using TMPro;
using UnityEngine;
using JALVIBEX.Attributes;

public class LocalizedText : MonoBehaviour
{
    [Enum(typeof(LocID), true)]
    [SerializeField]
    private string m_LocID = LocID.COUNT.ToString();

    private void OnEnable()
    {
        if (m_LocID != LocID.COUNT.ToString() && LocalizationManager.IsInitialized)
        {
            Localize(m_LocID);
        }
    }

    public void Localize()
    {
        Localize(m_LocID);
    }

    public void Localize(LocID i_LocID)
    {
        Localize(i_LocID.ToString());
    }

    public void Localize(string i_LocID)
    {
        TMP_Text[] texts = GetComponentsInChildren<TMP_Text>(true);
        foreach (var text in texts)
        {
            LocalizationManager.Localize(text, i_LocID);
        }
    }
}
