using UnityEngine;

/// <summary>
/// An accessory of a set, sold on its own.
/// </summary>
public class AccessoryData : BaseShopElementData
{
    public GameObject m_Model;  /// <summary>Model worn by the character (holds a CustomizationItem).</summary>
}
