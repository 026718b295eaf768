/*
 * Drives one shop card: its Animator shows whether the item is bought, affordable or centred, and
 * its labels show the price and an optional coloured description. A 3D preview of a character or
 * an accessory sits under a holder transform. Setup must run first because it caches the Animator
 * that SetBuy and ProcessPrice use. The preview is created off to the side and moved into place
 * two frames later by a coroutine. The holder's animation can start at a given normalized time so
 * that a new card keeps the phase of the card it replaces.
 */
using JALVIBEX;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

using System.Collections;

public class ShopElement : MonoBehaviour
{
    /// <summary>
    /// Animator parameter hashes are computed once per instance so that later calls skip string
    /// lookups.
    /// </summary>
    private readonly int BOUGHT_HASH = Animator.StringToHash("Bought");
    private readonly int AFFORDABLE_HASH = Animator.StringToHash("Affordable");
    private readonly int BUY_HASH = Animator.StringToHash("Buy");
    private readonly int OUT_HASH = Animator.StringToHash("OUT");

    private const string IDLE_BOUGHT_STATE = "RewardElement_IdleBought";

    [SerializeField] private bool m_IsAlternateColor;

    [SerializeField]
    private Transform m_3DHolder;

    [SerializeField] private Image m_IconIMG;
    [SerializeField] private TextMeshProUGUI m_PriceLabel;
    [SerializeField] private TextMeshProUGUI m_DisplayLabel;

    /// <summary>
    /// Stays -1 until SetDataID is called.
    /// </summary>
    private int m_DataID = -1;

    private bool m_IsCenter;

    private int m_Price;
    private float m_HolderAnimTime;

    private Animator m_Animator;

    public int DataID => m_DataID;

    /// <summary>
    /// Normalized time of layer 0 on the holder's Animator. ShopWindow reads it from a card before
    /// destroying it and passes it to the new cards, so the preview motion does not restart.
    /// </summary>
    public float HolderAnimTime => m_3DHolder.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime;

    public void SetDataID(int i_DataID)
    {
        m_DataID = i_DataID;
    }

    public void SetMisc(bool i_IsCenter, float i_HolderAnimTime)
    {
        m_IsCenter = i_IsCenter;
        m_HolderAnimTime = i_HolderAnimTime;
    }

    /// <summary>
    /// A negative price marks the item as bought. For example, a price of -1 gives isBought true
    /// and canAfford false, whatever the coin count.
    /// </summary>
    public void Setup(int i_Price, Sprite i_Icon, string i_DisplayText = "", bool i_IsCenter = false, AT.GlobalColors i_Color = AT.GlobalColors.Purple)
    {
        m_Animator = GetComponent<Animator>();

        m_Price = i_Price;

        bool isBought = i_Price < 0;

        bool canAfford = isBought == false && Singleton<AchievementManager>.Instance.Coins >= i_Price;
        m_Animator.SetBool(BOUGHT_HASH, isBought);

        if (isBought)
        {
            // A cross-fade of zero duration jumps straight to the bought idle pose instead of
            // animating into it.
            m_Animator.CrossFade(IDLE_BOUGHT_STATE, 0.0f, 0, 0.0f);
        }

        if (!i_IsCenter)
        {
            m_Animator.SetTrigger(OUT_HASH);
        }

        m_Animator.SetBool(AFFORDABLE_HASH, canAfford);

        m_IconIMG.sprite = i_Icon;
        m_PriceLabel.text = i_Price.ToString();

        if (m_DisplayLabel != null)
        {
            // The outline material is picked by the colour enum's integer value, and the UIData
            // asset is unloaded once the material is assigned.
            var colorsUIData = UIData.Load<UIData>(UIID.OutlineMaterials);
            m_DisplayLabel.fontSharedMaterial = colorsUIData.GetMaterialAt((int)i_Color);
            LocalizationManager.LocalizeCustom(m_DisplayLabel, i_DisplayText);
            Resources.UnloadAsset(colorsUIData);
        }
    }

    public void SetBuy()
    {
        m_Animator.SetBool(BOUGHT_HASH, true);
        m_Animator.SetTrigger(BUY_HASH);
    }

    public void ProcessPrice()
    {
        // Recomputes affordability against the current coin total, so it can be called on every
        // card after a purchase. A negative price stays unaffordable.
        bool canAfford = m_Price >= 0 && Singleton<AchievementManager>.Instance.Coins >= m_Price;
        m_Animator.SetBool(AFFORDABLE_HASH, canAfford);
    }

    public void SetupCharacter(int i_CharacterID, ShopAlternateColorData i_Data, GameObject i_BaseGO, float i_3DHolderAnimTime = 0.0f)
    {
        GameObject charGO = Instantiate(i_BaseGO, m_3DHolder);
        charGO.SetActive(true); //Show while texture is loaded.

        // Sets the weight of layer 1 on the model's Animator to zero, so only its other layers
        // play in the preview.
        charGO.GetComponent<Animator>().SetLayerWeight(1, 0.0f);
        m_3DHolder.GetComponent<Animator>().Play(0, 0, i_3DHolderAnimTime);

        // The model is parked far to the right of the holder until ShowCharacter moves it back.
        charGO.transform.localPosition = Vector3.right * 50000.0f;

        CharacterData data = CharacterSelector.GetCharacterDataAt(i_CharacterID);
        StartCoroutine(ShowCharacter(charGO.transform, charGO.GetComponent<CharacterVisuals>(), data.GetAlternateSkin((int)i_Data.GetColor), i_Data));
    }

    /// <summary>
    /// Waits two frames, then moves the model to the holder origin. It applies the alternate skin
    /// through ShopAlternateColorData, with the spine bone and the UI_3D layer. If an effect object
    /// comes back, it is deactivated for one frame and then reactivated.
    /// </summary>
    private IEnumerator ShowCharacter(Transform i_CharTransform, CharacterVisuals i_Visuals = null, CharacterData.Skin i_Skin = null, ShopAlternateColorData i_Data = null)
    {
        yield return ProjectUtils.WaitFrame;
        yield return ProjectUtils.WaitFrame;
        i_CharTransform.localPosition = Vector3.zero;

        var fx = ShopAlternateColorData.SetupCharacter(i_Visuals, i_Skin, i_Data, i_CharTransform.gameObject.GetComponent<CharacterBones>().GetBoneData(BoneID.Spine).m_Transform, ProjectUtils.UI_3D);

        if (fx != null)
        {
            fx.SetActive(false);
            yield return ProjectUtils.WaitFrame;
            fx.SetActive(true);
        }
    }

    public void OnAccessorySetDataLoaded(AccessorySetData i_SetData)
    {

    }

    public void SetupAccessory(GameObject i_BaseGO, float i_3DHolderAnimTime = 0.0f)
    {
        GameObject accGO = Instantiate(i_BaseGO, m_3DHolder);
        accGO.SetActive(true); //Show while texture is loaded.
        Animator animatorRef = accGO.GetComponent<Animator>();

        // Cloth simulation is switched off for the preview copy.
        Cloth cloth = accGO.GetComponent<Cloth>();
        if (cloth != null)
        {
            //  Disable cloth on UI characters.
            cloth.enabled = false;
        }

        var renderer = accGO.GetComponentsInChildren<Renderer>();
        for (int i = 0; i < renderer.Length; ++i)
        {
            // Every child renderer is moved to the UI_3D layer, the same layer passed for
            // character previews.
            renderer[i].gameObject.layer = ProjectUtils.UI_3D;
        }

        m_3DHolder.GetComponent<Animator>().Play(0, 0, i_3DHolderAnimTime);


        accGO.transform.localPosition = Vector3.right * 50000.0f;

        StartCoroutine(ShowAccessory(accGO.transform));
    }

    /// <summary>
    /// After two frames, the item's own shop position, rotation and scale are used when it has a
    /// CustomizationItem; otherwise only the position is reset to the holder origin.
    /// </summary>
    private IEnumerator ShowAccessory(Transform i_AccTransform)
    {
        yield return ProjectUtils.WaitFrame;
        yield return ProjectUtils.WaitFrame;

        CustomizationItem customItem = i_AccTransform.GetComponent<CustomizationItem>();

        if (customItem != null)
        {
            //Set custom transform for the shop
            i_AccTransform.localPosition = customItem.ShopPosition;
            i_AccTransform.localRotation = Quaternion.Euler(customItem.ShopRotation);
            i_AccTransform.localScale = customItem.ShopScale;
        }
        else
        {
            i_AccTransform.localPosition = Vector3.zero;
        }
    }
}
