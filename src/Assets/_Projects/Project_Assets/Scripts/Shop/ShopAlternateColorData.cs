/*
 * Holds one purchasable color variant's shop data and applies it to a character. Its localized
 * text is built from a description entry plus an optional color name entry. SetupCharacter sets
 * the material, optionally spawns a particle effect on a bone, adds or removes an offset effect on
 * every character mesh, and then applies the skin. It returns the spawned effect to the caller.
 */
using System;
using UnityEngine;

/// <summary>
/// Class containing data of a skin for a skin stores.
/// </summary>
public class ShopAlternateColorData : BaseShopElementData
{
    public enum Effect
    {
        NONE,
        MapOffset
    }

    [SerializeField]
    private AT.GlobalColors m_Color;
    /// <summary>
    /// Defaults to the LocID.COUNT name, which LocDescription treats as "no color given".
    /// </summary>
    [SerializeField]
    [JALVIBEX.Attributes.Enum(typeof(LocID))]
    private string m_ColorLocID = LocID.COUNT.ToString();
    [SerializeField]
    [JALVIBEX.Attributes.Enum(typeof(LocID))]
    private string m_Description;
    public Sprite m_Icon;
    public Material m_Material;
    [Header("Material")]
    [Tooltip("Override Albedo's texture with the character's data assigned texture?")]
    public bool m_OverrideMainTexture = false;
    [Header("FX")]
    public GameObject m_FX;
    public bool m_UseSkinnedMesh = true;
    [Header("Effects")]
    public Effect m_Effect = Effect.NONE;
    /// <summary>
    /// m_Value1 and m_Value2 are used only when m_Effect is MapOffset, where they are passed to
    /// OffsetMaterialEffect.Setup.
    /// </summary>
    public float m_Value1;
    public float m_Value2;
    public string LocDescription
    {
        get
        {
            // Fallback in case some bundle was by mistake sent with no color 
            if (m_ColorLocID == LocID.COUNT.ToString())
                return LocalizationManager.GetString(m_Description);
            else
                return LocalizationManager.GetString(m_Description, LocalizationManager.GetString(m_ColorLocID));
        }
    }

    public string LocDescriptionNoColor
    {
        get
        {
            // "\\n" is the two-character text backslash-n, not a newline, so both the placeholder
            // and literal escape text are stripped.
            return LocalizationManager.GetString(m_Description).Replace("{0}", "").Replace("\\n", "");
        }
    }

    public AT.GlobalColors GetColor
    {
        get { return m_Color; }
    }

    public static GameObject SetupCharacter(CharacterVisuals i_Visuals,
                                     CharacterData.Skin i_Skin, ShopAlternateColorData i_Data, Transform i_Bone, int i_LayerValue)
    {
        GameObject fx = null;
        if (i_Visuals != null)
        {
            // With no data, or when overriding is requested, the skin's own texture is loaded, so
            // SetCharacterSkin receives !loadTexture.
            bool loadTexture = i_Data == null || i_Data.m_OverrideMainTexture;
            if (i_Data != null)
            {
                i_Visuals.SetMaterial(i_Data.m_Material);

                if (i_Data.m_FX != null)
                {
                    fx = GameObject.Instantiate(i_Data.m_FX, i_Bone);
                    // Set every child of the fx to character layer
                    int childCount = fx.transform.childCount;
                    // Only direct children get the layer; the effect root and deeper descendants
                    // keep their own layer.
                    for (int i = 0; i < childCount; i++)
                    {
                        fx.transform.GetChild(i).gameObject.layer = i_LayerValue;
                    }

                    if (i_Data.m_UseSkinnedMesh)
                    {
                        // Requires the first child of the effect prefab to carry a ParticleSystem.
                        // The shape module is a struct view, but setting its property still
                        // changes the live system.
                        var partShape = fx.transform.GetChild(0).GetComponent<ParticleSystem>().shape;
                        partShape.skinnedMeshRenderer = i_Visuals.BodySkinnedMeshRenderer;
                    }
                }

                var mesh = i_Visuals.CharacterGeos;
                for (int j = 0; j < mesh.Length; j++)
                {
                    if (i_Data.m_Effect == Effect.MapOffset)
                    {
                        OffsetMaterialEffect effect = mesh[j].gameObject.GetComponent<OffsetMaterialEffect>();
                        if (effect == null)
                            effect = mesh[j].gameObject.AddComponent<OffsetMaterialEffect>();
                        effect.Setup(i_Data.m_Value1, i_Data.m_Value2);
                    }
                    else
                    {
                        // Any offset effect left by a previous skin is removed, so switching away
                        // from a MapOffset skin does not keep scrolling the map.
                        OffsetMaterialEffect effect = mesh[j].gameObject.GetComponent<OffsetMaterialEffect>();
                        if (effect != null)
                            GameObject.Destroy(effect);
                    }
                }
            }

            i_Visuals.SetCharacterSkin(i_Skin, !loadTexture);
        }

        // Null when i_Visuals or i_Data is null or there is no FX prefab; otherwise the caller
        // owns the new instance.
        return fx;
    }
}
