using UnityEngine;

/// <summary>
/// An item of the shop.
/// </summary>
public class BaseShopElementData : ScriptableObject
{
    public int m_ID;        /// <summary>Identifier kept in the save once bought.</summary>
    public int m_Price;     /// <summary>Price in coins; free when 0 or less.</summary>
}
