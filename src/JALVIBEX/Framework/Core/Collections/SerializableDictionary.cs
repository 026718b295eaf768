using System;
using System.Collections.Generic;
using UnityEngine;

// A dictionary that serializes as two parallel lists, as the inspector keeps it:
//     "m_Field": { "m_Keys": ["UI_Play", "UI_Quit"], "m_Values": ["Play", "Quit"] }
// The i-th key goes with the i-th value; the dictionary is filled from them after loading.
[Serializable]
public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, ISerializationCallbackReceiver
{
    [SerializeField]
    private List<TKey> m_Keys = new List<TKey>();
    [SerializeField]
    private List<TValue> m_Values = new List<TValue>();

    public void OnBeforeSerialize()
    {
        m_Keys.Clear();
        m_Values.Clear();
        foreach (KeyValuePair<TKey, TValue> pair in this)
        {
            m_Keys.Add(pair.Key);
            m_Values.Add(pair.Value);
        }
    }

    public void OnAfterDeserialize()
    {
        Clear();
        for (int i = 0; i < m_Keys.Count && i < m_Values.Count; i++)
            this[m_Keys[i]] = m_Values[i];
    }
}
