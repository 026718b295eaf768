/*
 * Holds a character's renderers and portrait, and swaps their materials or skin texture. The
 * shared materials of each renderer are recorded once, in Awake or on the first SetMaterial or
 * ResetMaterials call, so that ResetMaterials can put them back after SetMaterial replaced them.
 * SetCharacterSkin changes the portrait and, unless the caller keeps the current texture, the main
 * texture of each renderer's material.
 */
using System.Collections.Generic;
using UnityEngine;

//The look of a character: its meshes, their materials and the colour skin it wears, and its portrait
public class CharacterVisuals : MonoBehaviour
{
    [SerializeField] private SkinnedMeshRenderer m_BodySkinnedMeshRenderer = null;
    [SerializeField] private Renderer[] m_CharacterGeos = new Renderer[0];
    [SerializeField] private Sprite m_UIIcon = null;

    /// <summary>
    /// One entry per renderer of m_CharacterGeos at the same index, null where that renderer was
    /// null.
    /// </summary>
    private List<Material[]> m_InitialMaterials;

    public SkinnedMeshRenderer BodySkinnedMeshRenderer => m_BodySkinnedMeshRenderer;

    public Renderer[] CharacterGeos => m_CharacterGeos;

    public Sprite UIIcon => m_UIIcon;

    private void Awake()
    {
        KeepInitialMaterials();
    }

    private void KeepInitialMaterials()
    {
        // Recording happens once, so a later call never records materials that SetMaterial has
        // already replaced.
        if (m_InitialMaterials != null)
        {
            return;
        }

        m_InitialMaterials = new List<Material[]>();
        for (int i = 0; i < m_CharacterGeos.Length; i++)
        {
            // A null entry keeps the indices in step with m_CharacterGeos when a renderer is
            // missing.
            m_InitialMaterials.Add(m_CharacterGeos[i] != null ? m_CharacterGeos[i].sharedMaterials : null);
        }
    }

    //The skin of a colour: its portrait, and its texture on the meshes unless the current material keeps its own
    public void SetCharacterSkin(CharacterData.Skin i_Skin, bool i_KeepTexture)
    {
        if (i_Skin == null)
        {
            return;
        }

        if (i_Skin.m_Icon != null)
        {
            m_UIIcon = i_Skin.m_Icon;
        }

        // The portrait has already changed at this point; only the texture is skipped.
        if (i_KeepTexture || i_Skin.m_Texture == null)
        {
            return;
        }

        for (int i = 0; i < m_CharacterGeos.Length; i++)
        {
            if (m_CharacterGeos[i] != null)
            {
                m_CharacterGeos[i].material.mainTexture = i_Skin.m_Texture;
            }
        }
    }

    public void SetMaterial(Material i_Material)
    {
        if (i_Material == null)
        {
            return;
        }

        // Records the originals before they are overwritten, in case this runs before Awake.
        KeepInitialMaterials();

        for (int i = 0; i < m_CharacterGeos.Length; i++)
        {
            if (m_CharacterGeos[i] != null)
            {
                m_CharacterGeos[i].material = i_Material;
            }
        }
    }

    public void ResetMaterials()
    {
        KeepInitialMaterials();

        for (int i = 0; i < m_CharacterGeos.Length; i++)
        {
            // Skips renderers that are missing now or had nothing recorded.
            if (m_CharacterGeos[i] != null && m_InitialMaterials[i] != null)
            {
                m_CharacterGeos[i].sharedMaterials = m_InitialMaterials[i];
            }
        }
    }
}
