/*
 * Keeps the player's purchased cosmetics (alternate colors and accessories) and answers shop
 * queries against catalog data loaded from Resources. Init must run first: it loads ShopData and
 * the saved SaveInfo, then walks the color and accessory bundles to build the static lookup lists
 * m_ColorInfos and m_AccessoryInfos and to mark free items as owned. Queries translate between
 * bundle positions, flat list indices and item m_ID values through those lists, loading a bundle's
 * main asset and unloading the bundle after reading from it. Purchases check and deduct coins
 * through the AchievementManager singleton, record the item's m_ID, check the buy-everything
 * achievement and persist SaveInfo under one key.
 */
using Photon.Pun.Demo.PunBasics;
using System;
using System.Collections.Generic;
using UnityEngine;

public static class ShopManager
{
    /// <summary>
    /// Serialized save payload; both lists hold item m_ID values rather than list or bundle
    /// positions, which is what IsColorBought, IsAccessoryBought and the available-item queries
    /// expect.
    /// </summary>
    [Serializable]
    public class SaveInfo
    {
        public List<int> m_BoughtColors = new List<int>();
        public List<int> m_BoughtAccessories = new List<int>();
    }

    /// <summary>
    /// Links a color's m_ID (m_RealID) to the position of its bundle in
    /// ShopData.m_AlternateColorBundles (m_IDInList); LoadColors adds one entry per bundle whose
    /// main asset loaded.
    /// </summary>
    struct AlternateColorInfo
    {
        public int m_RealID;
        public int m_IDInList;

        public AlternateColorInfo(int i_RealID, int i_IDInList)
        {
            m_RealID = i_RealID;
            m_IDInList = i_IDInList;
        }
    }

    /// <summary>
    /// One entry per accessory across all sets, built by LoadAccessories: m_SetIDInList is the
    /// bundle position, m_SetID the set's m_ID, m_AccessoryIDInList a running index over all
    /// accessories of all sets, m_AccessoryIDInSet the position inside its set and m_AccessoryID
    /// the accessory's m_ID. With a first set of three accessories and a second of two, the second
    /// set's first accessory gets list index 3 and in-set index 0.
    /// </summary>
    struct AccessoryInfo
    {
        public int m_SetIDInList;
        public int m_SetID;
        public int m_AccessoryIDInList;
        public int m_AccessoryIDInSet;
        public int m_AccessoryID;

        public AccessoryInfo(int i_SetIDInList, int i_SetID, int i_AccessoryIDInList, int i_AccessoryIDInSet, int i_AccessoryID)
        {
            m_SetIDInList = i_SetIDInList;
            m_SetID = i_SetID;
            m_AccessoryIDInList = i_AccessoryIDInList;
            m_AccessoryIDInSet = i_AccessoryIDInSet;
            m_AccessoryID = i_AccessoryID;
        }
    }

    /// <summary>
    /// Key under which SaveInfo is written by Save and read by Load.
    /// </summary>
    private const string SHOP_KEY = "Shop";
    private const string DATA_RESOURCES_PATH = "Shop/ShopData";

    private static ShopData m_ShopData;
    /// <summary>
    /// Filled only by LoadColors and LoadAccessories; the lookups below scan these lists linearly
    /// and find nothing until Init has run.
    /// </summary>
    static List<AlternateColorInfo> m_ColorInfos = new List<AlternateColorInfo>();
    static List<AccessoryInfo> m_AccessoryInfos = new List<AccessoryInfo>();

    /// <summary>
    /// Null until Load runs, so the properties and methods that read it need Init first.
    /// </summary>
    static ShopManager.SaveInfo m_SaveInfo;

    /// <summary>
    /// Get the total amount of colors and accessory sets that have been bought.
    /// </summary>
    public static int Bought
    {
        // Compared with Total by CheckBoughtAllAchievement; free items marked owned at load are
        // counted here too.
        get { return m_SaveInfo.m_BoughtColors.Count + m_SaveInfo.m_BoughtAccessories.Count; }
    }

    public static int BoughtAlternateColors
    {
        get { return m_SaveInfo.m_BoughtColors.Count; }
    }

    public static int BoughtAccessories
    {
        get { return m_SaveInfo.m_BoughtAccessories.Count; }
    }

    public static int Total
    {
        get { return m_ShopData.Total; }
    }

    public static int AlternateColorsCount
    {
        get { return m_ShopData.m_AlternateColorBundles.Length; }
    }

    public static int AccessoriesCount
    {
        get { return m_ShopData.m_TotalAccessories; }
    }

    public static int AccessorySetsCount
    {
        get { return m_ShopData.TotalSets; }
    }

    /// <summary>
    /// Takes the color's m_ID, not the bundle position that BuyColor takes.
    /// </summary>
    public static bool IsColorBought(int i_ColorID)
    {
        return m_SaveInfo.m_BoughtColors.Contains(i_ColorID);
    }

    public static bool IsAccessoryBought(int i_AccID)
    {
        return m_SaveInfo.m_BoughtAccessories.Contains(i_AccID);
    }

    /// <summary>
    /// Loads the main asset of each color bundle in bundle order, using the overload that returns
    /// no bundle handle.
    /// </summary>
    public static List<ShopAlternateColorData> GetColorsData
    {
        get
        {
            List<ShopAlternateColorData> skins = new List<ShopAlternateColorData>();
            for (int i = 0; i < m_ShopData.m_AlternateColorBundles.Length; i++)
            {
                skins.Add(m_ShopData.m_AlternateColorBundles[i].LoadMain<ShopAlternateColorData>());
            }
            return skins;
        }
    }

    public static List<AccessorySetData> GetAllAccessorySets
    {
        get
        {
            List<AccessorySetData> sets = new List<AccessorySetData>();
            for (int i = 0; i < m_ShopData.m_AccessoryBundles.Length; i++)
            {
                sets.Add(m_ShopData.m_AccessoryBundles[i].LoadMain<AccessorySetData>());
            }
            return sets;
        }
    }

    /// <summary>
    /// Resolves each saved color m_ID to its color data and keeps each resolved m_ID once, sorted
    /// ascending; lookups yielding 5, 2, 5 give 2, 5. One assetBundle variable is reused: each
    /// lookup hands back its bundle by ref, and Unload(false) frees it while leaving loaded objects
    /// alive.
    /// </summary>
    public static List<int> AllAvailableColors
    {
        get
        {
            List<int> availableColors = new List<int>();
            List<int> boughtColors = m_SaveInfo.m_BoughtColors;
            AssetBundle assetBundle = null;
            for (int i = 0; i < boughtColors.Count; i++)
            {
                ShopAlternateColorData colorData = GetColorDataByRealID(boughtColors[i], ref assetBundle);
                if (availableColors.Contains(colorData.m_ID) == false)
                    availableColors.Add(colorData.m_ID);
                assetBundle.Unload(false);
            }

            availableColors.Sort();
            return availableColors;
        }
    }

    /// <summary>
    /// Works like AllAvailableColors but keeps only colors whose GetColor equals i_Color, with a
    /// fresh bundle handle each iteration.
    /// </summary>
    public static List<int> AvailableColorsForSpecific(AT.GlobalColors i_Color)
    {
        List<int> availableColors = new List<int>();
        List<int> boughtColors = m_SaveInfo.m_BoughtColors;
        int boughtColorCount = boughtColors.Count;
        for (int i = 0; i < boughtColorCount; i++)
        {
            ShopAlternateColorData colorData = null;
            AssetBundle assetBundle = null;
            colorData = GetColorDataByRealID(boughtColors[i], ref assetBundle);
            if (availableColors.Contains(colorData.m_ID) == false && colorData.GetColor == i_Color)
                availableColors.Add(colorData.m_ID);
            assetBundle.Unload(false);
        }

        availableColors.Sort();
        return availableColors;
    }

    /// <summary>
    /// Turns owned accessory m_ID values into the m_ID of the set holding each one, once per set
    /// and sorted; owning two accessories of set 4 and one of set 1 gives 1, 4.
    /// </summary>
    public static List<int> AllAvailableSets
    {
        get
        {
            List<int> availableSets = new List<int>();
            List<int> boughtAccSets = m_SaveInfo.m_BoughtAccessories;
            int count = boughtAccSets.Count;
            for (int i = 0; i < count; i++)
            {
                AccessorySetData accessorySetData = null;
                AssetBundle assetBundle = null;
                accessorySetData = GetAccessorySetDataByRealID(boughtAccSets[i], ref assetBundle);
                if (availableSets.Contains(accessorySetData.m_ID) == false)
                    availableSets.Add(accessorySetData.m_ID);
                assetBundle.Unload(false);
            }

            availableSets.Sort();
            return availableSets;
        }
    }

    /// <summary>
    /// Get the colors data from every available colors.
    /// </summary>
    public static ShopAlternateColorData GetColorDataAt(int i_Index, ref AssetBundle i_AssetBundle)
    {
        // -1 means no selection. Only positions registered by LoadColors match, so a position
        // whose bundle did not load returns null; on a match the bundle comes back through
        // i_AssetBundle and the caller must unload it.
        if (i_Index == -1)
            return null;

        for (int i = 0; i < m_ColorInfos.Count; i++)
        {
            if (m_ColorInfos[i].m_IDInList == i_Index)
            {
                return m_ShopData.m_AlternateColorBundles[m_ColorInfos[i].m_IDInList].LoadMain<ShopAlternateColorData>(ref i_AssetBundle);
            }
        }
        return null;
    }

    /// <summary>
    /// Returns i_Index itself when a loaded color bundle is registered at that position, otherwise
    /// -1.
    /// </summary>
    public static int GetColorIDInList(int i_Index)
    {
        for (int i = 0; i < m_ColorInfos.Count; i++)
        {
            if (m_ColorInfos[i].m_IDInList == i_Index)
            {
                return m_ColorInfos[i].m_IDInList;
            }
        }
        return -1;
    }

    /// <summary>
    /// Get the accessory set data successively.
    /// </summary>
    public static AccessorySetData GetAccessorySetData(int i_Index, ref AssetBundle i_AssetBundle)
    {
        // i_Index is the flat accessory index; the result is the whole set containing that
        // accessory, and its bundle comes back through i_AssetBundle for the caller to unload.
        for (int i = 0; i < m_AccessoryInfos.Count; i++)
        {
            if (m_AccessoryInfos[i].m_AccessoryIDInList == i_Index)
            {
                return m_ShopData.m_AccessoryBundles[m_AccessoryInfos[i].m_SetIDInList].LoadMain<AccessorySetData>(ref i_AssetBundle);
            }
        }
        return null;
    }
    /// <summary>
    /// Converts a flat accessory index into the position inside its set, or -1 when no entry
    /// matches; in the three-plus-two example, index 4 gives 1.
    /// </summary>
    public static int GetAccessoryIDInSet(int i_Index)
    {
        for (int i = 0; i < m_AccessoryInfos.Count; i++)
        {
            if (m_AccessoryInfos[i].m_AccessoryIDInList == i_Index)
            {
                return m_AccessoryInfos[i].m_AccessoryIDInSet;
            }
        }
        return -1;
    }

    /// <summary>
    /// Get an accessory successively in all the accessory sets.
    /// </summary>
    public static AccessoryData GetAccessoryData(int i_Index)
    {
        // Resolves the flat index to its set bundle and in-set position, takes that accessory from
        // the set, then unloads the bundle with false so the returned object stays usable; null
        // when no entry matches.
        AccessoryData accessoryData = null;

        for (int i = 0; i < m_AccessoryInfos.Count; i++)
        {
            if (m_AccessoryInfos[i].m_AccessoryIDInList == i_Index)
            {
                AssetBundle assetBundle = null;
                accessoryData = m_ShopData.m_AccessoryBundles[m_AccessoryInfos[i].m_SetIDInList].LoadMain<AccessorySetData>(ref assetBundle).m_Accessories[m_AccessoryInfos[i].m_AccessoryIDInSet];
                assetBundle.Unload(false);
                break;
            }
        }

        return accessoryData;
    }

    /// <summary>
    /// Finds the entry whose m_RealID equals i_RealID and loads the bundle at that entry's position
    /// in m_ColorInfos; null when none matches.
    /// </summary>
    private static ShopAlternateColorData GetColorDataByRealID(int i_RealID, ref AssetBundle i_AssetBundle)
    {
        ShopAlternateColorData data = null;
        for (int i = 0; i < m_ColorInfos.Count; i++)
        {
            if (m_ColorInfos[i].m_RealID == i_RealID)
            {
                return m_ShopData.m_AlternateColorBundles[i].LoadMain<ShopAlternateColorData>(ref i_AssetBundle);
            }
        }

        return data;
    }

    /// <summary>
    /// Finds the entry for the accessory whose m_ID equals i_RealID and loads its set's bundle;
    /// null when none matches.
    /// </summary>
    private static AccessorySetData GetAccessorySetDataByRealID(int i_RealID, ref AssetBundle i_AssetBundle)
    {
        AccessorySetData data = null;
        for (int i = 0; i < m_AccessoryInfos.Count; i++)
        {
            if (m_AccessoryInfos[i].m_AccessoryID == i_RealID)
            {
                return m_ShopData.m_AccessoryBundles[m_AccessoryInfos[i].m_SetIDInList].LoadMain<AccessorySetData>(ref i_AssetBundle);
            }
        }

        return data;
    }

    /// <summary>
    /// Initialize the manager by loading save, and the cosmetics bundles.
    /// </summary>
    public static void Init()
    {
        // Load data
        m_ShopData = Resources.Load<ShopData>(DATA_RESOURCES_PATH);

        // Load must come before LoadColors and LoadAccessories, because both add free items to
        // m_SaveInfo.
        Load();

        LoadColors();

        LoadAccessories();
    }

    /// <summary>
    /// i_Index is a bundle position; i_Force grants the color without checking or removing coins.
    /// Returns true only when the color was newly added; an owned, unaffordable or out-of-range
    /// color is logged and the save is left unchanged.
    /// </summary>
    public static bool BuyColor(int i_Index, bool i_Force = false)
    {
        bool wasBought = false;
        if (i_Index < m_ShopData.m_TotalColors)
        {
            AssetBundle assetBundle = null;
            ShopAlternateColorData colorData = GetColorDataAt(i_Index, ref assetBundle);
            // Ownership is tested and recorded by the color's m_ID rather than by i_Index.
            if (m_SaveInfo.m_BoughtColors.Contains(colorData.m_ID) == false)
            {
                int coins = Singleton<AchievementManager>.Instance.Coins;
                if (colorData.m_Price <= coins || i_Force)
                {
                    wasBought = true;
                    if (!i_Force)
                        Singleton<AchievementManager>.Instance.RemoveCoins(colorData.m_Price);
                    m_SaveInfo.m_BoughtColors.Add(colorData.m_ID);
                    CheckBoughtAllAchievement();
                    Save();
                }
                else
                {
                    Debug.LogError("Too expensive: " + i_Index);
                }
            }
            else
            {
                Debug.LogError("Trying to buy a color that has already been bought: " + i_Index);
            }
            assetBundle.Unload(false);
        }
        else
        {
            Debug.LogError("Trying to buy a color out of range: " + i_Index);
        }

        return wasBought;
    }

    /// <summary>
    /// i_Index is the flat accessory index built by LoadAccessories; otherwise this follows
    /// BuyColor, including i_Force and the return value.
    /// </summary>
    public static bool BuyAccessory(int i_Index, bool i_Force = false)
    {
        bool wasBought = false;

        if (i_Index < m_ShopData.m_TotalAccessories)
        {
            AccessoryData accessoryData = GetAccessoryData(i_Index);
            if (m_SaveInfo.m_BoughtAccessories.Contains(accessoryData.m_ID) == false)
            {
                int coins = Singleton<AchievementManager>.Instance.Coins;
                if (accessoryData.m_Price <= coins || i_Force)
                {
                    wasBought = true;
                    if (!i_Force)
                        Singleton<AchievementManager>.Instance.RemoveCoins(accessoryData.m_Price);
                    m_SaveInfo.m_BoughtAccessories.Add(accessoryData.m_ID);
                    CheckBoughtAllAchievement();
                    Save();
                }
                else
                {
                    Debug.LogError("Too expensive: " + accessoryData.name);
                }
            }
            else
            {
                Debug.LogError("Trying to buy an accessory that has already been bought: " + accessoryData.m_ID);
            }
        }
        else
        {
            Debug.LogError("Trying to buy an accessory out of range: " + i_Index);
        }

        return wasBought;
    }

    /// <summary>
    /// Unlocks once the owned count reaches the shop total; free items marked owned at load count
    /// towards it.
    /// </summary>
    private static void CheckBoughtAllAchievement()
    {
        if (Bought >= Total)
        {
            AchievementManager achievementManager = Singleton<AchievementManager>.Instance;
            achievementManager.Unlock(AchievementID.General_BuyAllRewards);
        }
    }

    private static void LoadColors()
    {
        // Registers each color bundle that loads, keyed by its position, and marks colors priced
        // at zero or less as owned without saving; they are re-added whenever this runs and
        // written with the next Save.
        for (int i = 0; i < m_ShopData.m_AlternateColorBundles.Length; i++)
        {
            AssetBundle assetBundle = null;
            ShopAlternateColorData colorData = m_ShopData.m_AlternateColorBundles[i].LoadMain<ShopAlternateColorData>(ref assetBundle);
            if (colorData != null)
            {
                m_ColorInfos.Add(new AlternateColorInfo(colorData.m_ID, i));
                // Free item
                if (colorData.m_Price <= 0 && !m_SaveInfo.m_BoughtColors.Contains(colorData.m_ID))
                {
                    m_SaveInfo.m_BoughtColors.Add(colorData.m_ID);
                }
                assetBundle.Unload(false);
            }
        }
    }

    /// <summary>
    /// Copies the set name out before unloading the bundle; null when no set has m_ID i_SetID.
    /// </summary>
    public static string GetSetName(int i_SetID)
    {
        AssetBundle assetBundle = null;
        AccessorySetData setData = GetSetData(i_SetID, ref assetBundle);
        if (setData != null)
        {
            string result = setData.m_SetName;
            assetBundle.Unload(false);
            return result;
        }
        else
            return null;
    }

    /// <summary>
    /// Without i_IncludeAll only models of owned accessories are returned; Unload(false) keeps the
    /// returned model references loaded. Null when no set has m_ID i_SetID.
    /// </summary>
    public static List<GameObject> GetSetModels(int i_SetID, bool i_IncludeAll = false)
    {
        AssetBundle assetBundle = null;
        AccessorySetData setData = GetSetData(i_SetID, ref assetBundle);
        if (setData != null)
        {
            List<GameObject> result = new List<GameObject>();
            for (int i = 0; i < setData.m_Accessories.Count; i++)
            {
                if (i_IncludeAll || m_SaveInfo.m_BoughtAccessories.Contains(setData.m_Accessories[i].m_ID))
                {
                    result.Add(setData.m_Accessories[i].m_Model);
                }
            }

            assetBundle.Unload(false);
            return result;
        }
        else
            return null;
    }

    /// <summary>
    /// Stops at the first accessory entry of the matching set, since all entries of a set carry the
    /// same bundle position.
    /// </summary>
    public static AccessorySetData GetSetData(int i_SetID, ref AssetBundle i_AssetBundle)
    {
        for (int i = 0; i < m_AccessoryInfos.Count; i++)
        {
            if (m_AccessoryInfos[i].m_SetID == i_SetID)
            {
                return m_ShopData.m_AccessoryBundles[m_AccessoryInfos[i].m_SetIDInList].LoadMain<AccessorySetData>(ref i_AssetBundle);
            }
        }

        return null;
    }

    /// <summary>
    /// Listing all available accessory sets.
    /// </summary>
    private static void LoadAccessories()
    {
        // All accessory sets to buy.
        AssetBundle assetBundle = null;
        // Gives each accessory of each loaded set an AccessoryInfo, numbering them with
        // actualListIndex across sets; a bundle that loads nothing adds no entries and takes no
        // index. Free accessories are marked owned as with colors. Unload(true) also destroys the
        // loaded assets, after their IDs and prices have been read.
        AccessorySetData[] sets = new AccessorySetData[m_ShopData.m_AccessoryBundles.Length];
        int actualListIndex = 0;
        for (int i = 0; i < m_ShopData.m_AccessoryBundles.Length; i++)
        {
            sets[i] = m_ShopData.m_AccessoryBundles[i].LoadMain<AccessorySetData>(ref assetBundle);

            if (sets[i] != null)
            {
                for (int j = 0; j < sets[i].m_Accessories.Count; j++)
                {
                    m_AccessoryInfos.Add(new AccessoryInfo(i, sets[i].m_ID, actualListIndex, j, sets[i].m_Accessories[j].m_ID));
                    actualListIndex++;
                    // Automatically add free items from the givent set into the list of availability.
                    if (sets[i].m_Accessories[j].m_Price <= 0 && !m_SaveInfo.m_BoughtAccessories.Contains(sets[i].m_Accessories[j].m_ID))
                    {
                        m_SaveInfo.m_BoughtAccessories.Add(sets[i].m_Accessories[j].m_ID);
                    }
                }
                assetBundle.Unload(true);
            }
        }
    }

    /// <summary>
    /// Replaces the save with an empty one, writes it, then runs both loaders again so free items
    /// are marked owned in the new save.
    /// </summary>
    public static void ClearSave()
    {
        m_SaveInfo = new SaveInfo();
        Save();

        LoadAccessories();
        LoadColors();
    }

    /// <summary>
    /// Save the data of the player.
    /// </summary>
    private static void Save()
    {
        // A failed write is logged and returns early, so the saving overlay appears only after a
        // successful write.
        try
        {
            JALVIBEX.Save.SaveGame.Save(SHOP_KEY, m_SaveInfo);
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
            return;
        }

        SavingOverlayWindow.Show();
    }

    /// <summary>
    /// Loading the data of the player.
    /// </summary>
    private static void Load()
    {
        // A failure is only logged; if nothing was loaded and m_SaveInfo is still null, a new
        // empty SaveInfo is created and written at once.
        try
        {
            m_SaveInfo = JALVIBEX.Save.SaveGame.Load<ShopManager.SaveInfo>(SHOP_KEY);
        }
        catch (Exception ex)
        {
            Debug.LogError(ex);
        }

        if (m_SaveInfo == null)
        {
            m_SaveInfo = new SaveInfo();

            Save();
        }
    }
}
