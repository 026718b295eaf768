using System.Collections.Generic;
using JALVIBEX.Attributes;
using UnityEngine;

/// <summary>
/// A set of accessories, worn together.
/// </summary>
public class AccessorySetData : ScriptableObject
{
    public int m_ID;                                                        /// <summary>Identifier of the set.</summary>
    [Enum(typeof(LocID), true)] public string m_SetName;                    /// <summary>Name of the set.</summary>
    public Sprite m_Icon;                                                   /// <summary>Icon of the set.</summary>
    public List<AccessoryData> m_Accessories = new List<AccessoryData>();   /// <summary>Accessories of the set.</summary>
}
