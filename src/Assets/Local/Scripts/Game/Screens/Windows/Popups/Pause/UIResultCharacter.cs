/*
 * Result-screen character that can be dressed and can celebrate. SetupAccessories applies the
 * alternate skin and color and unloads any bundle the color lookup loaded. When a set is given, it
 * then instantiates each of the set's models, moves their renderers to the character layer and
 * attaches them to the bones. CallWinAnimation fires the Win trigger and plays the sound given to
 * SetSounds, each only when present.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIResultCharacter : UICharacterSelector
{
    private readonly int WIN_HASH = Animator.StringToHash("Win");

    private string m_WinSound;

    /// <summary>
    /// Every accessory renderer is put on this layer, and subclasses can override it to use
    /// another.
    /// </summary>
    protected virtual int CharacterLayer { get { return ProjectUtils.UI_3D; } }

    public void SetSounds(string i_WinSound)
    {
        m_WinSound = i_WinSound;
    }

    public void SetupAccessories(SpawnData i_SpawnData, bool i_ForceLoad)
    {
        CharacterBones bones = GetComponent<CharacterBones>();

        AssetBundle bundle = null;
        ShopAlternateColorData.SetupCharacter(GetComponent<CharacterVisuals>(),
                                              i_SpawnData.GetAlternateSkin(),
                                              ShopManager.GetColorDataAt(i_SpawnData.m_AlternateColorID, ref bundle),
                                              bones.GetBoneData(BoneID.Spine).m_Transform,
                                              CharacterLayer);
        // Unload(false) frees the bundle but keeps the assets already loaded from it, so the color
        // applied above stays.
        if (bundle != null)
        {
            bundle.Unload(false);
        }

        // A set id of -1 returns before any model is looked up.
        if (i_SpawnData.m_SetID == -1)
            return;

        // A remote player's set is not in this player's purchases
        List<GameObject> models = ShopManager.GetSetModels(i_SpawnData.m_SetID, i_ForceLoad);
        if (models == null)
            return;

        for (int i = 0; i < models.Count; i++)
        {
            GameObject accessory = Instantiate(models[i]);
            foreach (Renderer renderer in accessory.GetComponentsInChildren<Renderer>())
            {
                // Every renderer's own object is moved to the layer, nested ones included.
                renderer.gameObject.layer = CharacterLayer;
            }
            accessory.GetComponent<CustomizationItem>().AttachToBone(bones);
        }
    }

    public void CallWinAnimation()
    {
        if (m_Animator != null)
        {
            m_Animator.SetTrigger(WIN_HASH);
        }

        if (!string.IsNullOrEmpty(m_WinSound))
        {
            WwiseManager.Play(m_WinSound, gameObject);
        }
    }
}
