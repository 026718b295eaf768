/*
 * Serialized asset listing the color and accessory bundles with stored item counts, where Total
 * adds colors and individual accessories, not sets.
 */
using UnityEngine;

public class ShopData : ScriptableObject
{
    public AssetBundleObject[] m_AlternateColorBundles;
    public AssetBundleObject[] m_AccessoryBundles;

    public int m_TotalColors;
    public int m_TotalAccessories;
    public int m_TotalAccessorySets;

    public int Total
    {
        get { return m_TotalColors + m_TotalAccessories; }
    }

    public int TotalSets
    {
        get { return m_AccessoryBundles.Length; }
    }


}
