/*
 * Builds per-player cosmetic cycling lists from shop purchases. Init groups bought alternate
 * colours under their global colour and collects the IDs of accessory sets that have at least one
 * bought accessory. SetCallbacks hooks this module into caller-owned request delegates; each
 * request steps forward or back through the matching list, with -1 as a "none" slot, and reports
 * the result through m_OnSetChanged or m_OnColorChanged. Init must run before any lookup or
 * request, since they read the lists it fills.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CSCustomizationModule
{
    /// <summary>
    /// Arguments are player ID and the newly chosen set ID, or -1 for no set.
    /// </summary>
    public Action<int, int> m_OnSetChanged;

    /// <summary>
    /// Arguments are player ID, global colour ID and the chosen alternate colour ID, or -1.
    /// </summary>
    public Action<int, int, int> m_OnColorChanged;

    public List<int> AvailableSets => m_AvailableSets;
    
    private Dictionary<int, List<int>> m_AvailableColors = new Dictionary<int, List<int>>();

    private List<int> m_AvailableSets = new List<int>();

    private List<ShopAlternateColorData> m_AllColorData;
    
    private List<AccessorySetData> m_AllSetData;

    /// <summary>
    /// Returns null, not an empty list, when no bought alternate exists for that global colour;
    /// otherwise hands back the internal list itself.
    /// </summary>
    public List<int> AvailableColorsForSpecific(int i_Color)
    {
        if (!m_AvailableColors.ContainsKey(i_Color))
            return null;

        return m_AvailableColors[i_Color];
    }

    public ShopAlternateColorData GetColorData(int i_DataID)
    {
        for (int i = 0; i < m_AllColorData.Count; i++)
        {
            if (m_AllColorData[i].m_ID == i_DataID)
                return m_AllColorData[i];
        }

        return null;
    }
    
    public AccessorySetData GetAccessorySetData(int i_DataID)
    {
        for (int i = 0; i < m_AllSetData.Count; i++)
        {
            if (m_AllSetData[i].m_ID == i_DataID)
                return m_AllSetData[i];
        }

        return null;
    }

    public void Init()
    {
        m_AllColorData = ShopManager.GetColorsData;

        for (int i = 0; i < m_AllColorData.Count; i++)
        {
            if(!ShopManager.IsColorBought(m_AllColorData[i].m_ID))
                continue;
            
            // The global colour enum value, cast to int, is the dictionary key that colour
            // requests later pass as i_GlobalColorID.
            int globalColor = (int) m_AllColorData[i].GetColor;
            if (!m_AvailableColors.ContainsKey(globalColor))
                m_AvailableColors.Add(globalColor, new List<int>());
            
            m_AvailableColors[globalColor].Add(m_AllColorData[i].m_ID);
        }

        m_AllSetData = ShopManager.GetAllAccessorySets;

        for (int i = 0; i < m_AllSetData.Count; i++)
        {
            int id = m_AllSetData[i].m_ID;

            for (int j = 0; j < m_AllSetData[i].m_Accessories.Count; j++)
            {
                // A set with several bought accessories is still added only once, thanks to the
                // Contains check.
                if (!ShopManager.IsAccessoryBought(m_AllSetData[i].m_Accessories[j].m_ID) || m_AvailableSets.Contains(id))
                    continue;
                
                m_AvailableSets.Add(id);
            }
        }
    }

    /// <summary>
    /// Both parameters are ref because delegates are immutable: without ref, += would only change a
    /// local copy and the caller's delegate would never reach this module.
    /// </summary>
    public void SetCallbacks(ref Action<bool, int, int> i_OnSetNeedChange, ref Action<bool, int, int, int> i_OnColorNeedChange)
    {
        i_OnSetNeedChange += OnSetNeedChange;
        i_OnColorNeedChange += OnColorNeedChange;
    }

    private void UpdateAvailableColor(AT.GlobalColors i_Color, List<int> i_AvailableColors)
    {
    }

    private void OnSetNeedChange(bool i_Increase, int i_PlayerID, int i_Current)
    {
        // A current value that is neither -1 nor an available set is rejected: an error is logged
        // and no change is reported.
        if (i_Current == -1 || m_AvailableSets.Contains(i_Current))
        {
            i_Current = GetNextSet(i_Increase, i_Current);
            m_OnSetChanged?.Invoke(i_PlayerID, i_Current);
        }
        else
        {
            Debug.LogError("No Set Available for Index: " + i_Current);
        }
    }

    private int GetNextSet(bool i_Next, int i_Start)
    {
        // A start of -1 counts as position -1, so stepping forward lands on index 0; with sets [4,
        // 7], start -1 and next gives 4.
        int index = i_Start == -1 && !i_Next ? -1 : m_AvailableSets.IndexOf(i_Start);
        index += i_Next ? 1 : -1;
        index = index.Wrap(-1, m_AvailableSets.Count - 1);

        // -1 lies inside the range passed to Wrap, and it maps to the "no set" result.
        if (index == -1)
            return -1;

        return m_AvailableSets[index];
    }

    private void OnColorNeedChange(bool i_Increase, int i_PlayerID, int i_GlobalColorID, int i_Current)
    {
        if (m_AvailableColors.ContainsKey(i_GlobalColorID))
        {
            i_Current = GetNextColor(i_Increase, i_GlobalColorID, i_Current);
            m_OnColorChanged?.Invoke(i_PlayerID, i_GlobalColorID, i_Current);
        }
        else
        {
            Debug.LogError("No Alternate Colors for: " + (AT.GlobalColors) i_GlobalColorID);
        }
    }

    private int GetNextColor(bool i_Next, int i_GlobalColorID, int i_Start)
    {
        // An unknown current colour gives IndexOf -1, so stepping forward picks the first bought
        // alternate of that global colour.
        int index = m_AvailableColors[i_GlobalColorID].IndexOf(i_Start);
        index += i_Next ? 1 : -1;
        index = index.Wrap(-1, m_AvailableColors[i_GlobalColorID].Count - 1);

        if (index == -1)
            return -1;

        return m_AvailableColors[i_GlobalColorID][index];
    }
}
