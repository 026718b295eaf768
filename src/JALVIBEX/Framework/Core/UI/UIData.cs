using UnityEngine;

// Art of a UI element per index (most often per colour scheme), loaded from Resources/UIData/<UIID>.
public class UIData : ScriptableObject
{
    private const string RESOURCES_PATH = "UIData/";

    [SerializeField]
    private Sprite[]    m_Sprites = new Sprite[0];
    [SerializeField]
    private Material[]  m_Materials = new Material[0];

    public static T Load<T>(UIID i_ID) where T : UIData
    {
        return Resources.Load<T>(RESOURCES_PATH + i_ID);
    }

    public static void Unload(UIData i_Data)
    {
        if (i_Data != null)
            Resources.UnloadAsset(i_Data);
    }

    // Null when the data holds no art at that index.
    public Sprite GetSpriteAt(int i_Index)
    {
        return i_Index >= 0 && i_Index < m_Sprites.Length ? m_Sprites[i_Index] : null;
    }

    public Material GetMaterialAt(int i_Index)
    {
        return i_Index >= 0 && i_Index < m_Materials.Length ? m_Materials[i_Index] : null;
    }
}
