/*
 * Lets the player browse and buy alternate colours and accessories. Each kind of item has its own
 * row of three ShopElement cards: previous, centred and next. Up and Down pick the row, Left and
 * Right step through its items, and accept buys the centred item of the selected row through
 * ShopManager. Setup loads the character roster and creates one inactive model per character.
 * These models serve as templates for the colour previews, and Update switches to another
 * character every few seconds. Any accepted direction input locks further directional input for a
 * short time. Finishing the fade-out unloads the roster and opens the main menu window.
 */
using JALVIBEX;
using JALVIBEX.Input;
using TMPro;
using UnityEngine;
using UnityEngine.Profiling;

public class ShopWindow : BaseNavigationWindow
{
    [System.Serializable]
    private class CharacterInfo
    {
        public GameObject m_Model;
        public RuntimeAnimatorController m_AnimatorController;
        [HideInInspector] public GameObject m_PooledGO;
    }

    /// <summary>
    /// The values match m_SelectedType: 0 is the colours row and 1 is the accessories row. COUNT is
    /// the upper bound used when clamping Up and Down.
    /// </summary>
    private enum RewardType
    {
        Skins,
        Accessories,
        COUNT,
    }

    /// <summary>
    /// Scale multipliers for the two side cards in each row; only the centred card keeps full size.
    /// </summary>
    private const float NOT_CENTERED_COLOR_SCALE_MOD = 0.65f;
    private const float NOT_CENTERED_ACCESSORY_SCALE_MOD = 0.65f;
    /// <summary>
    /// Seconds between automatic switches of the character that wears the colour previews.
    /// </summary>
    private const float CHARACTER_SWAP_TIME = 4.0f;
    /// <summary>
    /// Seconds during which directional input is ignored after an accepted direction press.
    /// </summary>
    private const float LOCK_INPUT_TIME = 0.1f;

    [Header("Shop Window")]
    [SerializeField] private GameObject m_SkinPrefab;
    [SerializeField] private Transform m_SkinContainer;
    [SerializeField] private Animator m_SkinAnimator;

    [SerializeField] private GameObject m_AccessoryPrefab;
    [SerializeField] private Transform m_AccessoryContainer;
    [SerializeField] private Animator m_AccessoryAnimator;

    //  LOCALIZATION
    [Header("Localization")]
    [SerializeField] private TextMeshProUGUI m_TitleLabel;
    [SerializeField] private MultiText m_ColorsLabels;
    [SerializeField] private MultiText m_AccessoriesLabels;
    [SerializeField] private TextMeshProUGUI m_UnlockedRewardsLabel;
    [SerializeField] private TextMeshProUGUI m_UnlockedRewardsValueLabel;
    [SerializeField] private TextMeshProUGUI m_CoinsLabel;
    [SerializeField] private TextMeshProUGUI m_CoinsValueLabel;

    /// <summary>
    /// A value of -1 means no row has been selected yet, so SelectCategory skips the unselect
    /// trigger on its first call.
    /// </summary>
    private int m_SelectedType = -1;

    private int m_CurrentColor = 0;
    private int m_CurrentAccessory = 0;

    private int m_CurrentCharacterID = 0;
    private float m_CharacterSwapTimer = CHARACTER_SWAP_TIME;
    private float m_LockInputTimer;
    private bool IsInputLocked => m_LockInputTimer > 0.0f;

    /// <summary>
    /// Holds one inactive instance per roster character; these are cloned into each colour card
    /// rather than shown themselves.
    /// </summary>
    private GameObject[] m_PooledCharacters;

    /// <summary>
    /// Nothing counts down during a window transition. The swap timer keeps running while input is
    /// locked, but the early return postpones a swap that falls due until the lock expires.
    /// </summary>
    protected override void Update()
    {
        base.Update();
        if (m_IsInTransition == false)
        {
            m_CharacterSwapTimer -= Time.deltaTime;

            if (IsInputLocked)
            {
                m_LockInputTimer -= Time.deltaTime;
                return;
            }

            if (m_CharacterSwapTimer <= 0.0f)
            {
                m_CharacterSwapTimer = CHARACTER_SWAP_TIME;
                m_CurrentCharacterID++;
                // Moves on to the next pooled character, passed through Wrap with the last array
                // index as the upper bound. Only the colours row is rebuilt, so the new character
                // wears the current colour.
                m_CurrentCharacterID = m_CurrentCharacterID.Wrap(0, m_PooledCharacters.Length - 1);
                SetupColors(m_CurrentColor);
            }
        }
    }

    /// <summary>
    /// Sends the unselect trigger to the previous row's animator before the select trigger to the
    /// new one.
    /// </summary>
    private void SelectCategory(int i_Type)
    {
        if (m_SelectedType != -1)
        {
            GetAnimatorByReward(m_SelectedType).SetTrigger(UNSELECTED_HASH);
        }

        m_SelectedType = i_Type;

        GetAnimatorByReward(m_SelectedType).SetTrigger(SELECTED_HASH);
    }

    private Animator GetAnimatorByReward(int i_Type)
    {
        switch ((RewardType)i_Type)
        {
            case RewardType.Skins:
                return m_SkinAnimator;
            case RewardType.Accessories:
                return m_AccessoryAnimator;
            default:
                return null;
        }
    }

    /// <summary>
    /// Any selected type other than 0 is handled as the accessories row.
    /// </summary>
    private void ChangeElement(bool i_Increase)
    {
        if (m_SelectedType == 0)
        {
            m_CurrentColor += (i_Increase ? 1 : -1);
            m_CurrentColor = m_CurrentColor.Wrap(0, ShopManager.AlternateColorsCount - 1);
            SetupColors(m_CurrentColor);
        }
        else
        {
            m_CurrentAccessory += (i_Increase ? 1 : -1);
            m_CurrentAccessory = m_CurrentAccessory.Wrap(0, ShopManager.AccessoriesCount - 1);
            SetupAccessories(m_CurrentAccessory);
        }

        GetAnimatorByReward(m_SelectedType).SetTrigger(i_Increase ? RIGHT_HASH : LEFT_HASH);
    }

    /// <summary>
    /// Rebuilds the three colour cards around i_Index. Children are destroyed from last to first,
    /// and the animation phase is read from child 0 on the way so that the new cards continue it.
    /// An empty container leaves the phase at 0.
    /// </summary>
    private void SetupColors(int i_Index)
    {
        float holderAnimTime = 0.0f;

        for (int i = m_SkinContainer.childCount - 1; i >= 0; i--)
        {
            if (i == 0)
            {
                holderAnimTime = m_SkinContainer.GetChild(i).GetComponent<ShopElement>().HolderAnimTime;

            }

            Destroy(m_SkinContainer.GetChild(i).gameObject);
        }

        //Create logic
        int index = (i_Index - 1).Wrap(0, ShopManager.AlternateColorsCount - 1);
        CreateColorElement(index, false, holderAnimTime);

        CreateColorElement(i_Index, true, holderAnimTime);

        index = (i_Index + 1).Wrap(0, ShopManager.AlternateColorsCount - 1);
        CreateColorElement(index, false, holderAnimTime);
    }

    private void CreateColorElement(int i_Index, bool i_IsCenter, float i_HolderAnimTime )
    {
        AssetBundle loadedBundle = null;
        ShopAlternateColorData data = ShopManager.GetColorDataAt(i_Index, ref loadedBundle);

        var element = Instantiate(m_SkinPrefab, m_SkinContainer);

        // The list index is converted to a colour ID before the bought check. A bought colour is
        // passed on with a price of -1, which the card shows as bought.
        int price = ShopManager.IsColorBought(ShopManager.GetColorIDInList(i_Index)) ? -1 : data.m_Price;
        ShopElement shopElem = element.GetComponent<ShopElement>();
        shopElem.Setup(price, data.m_Icon, data.LocDescription, i_IsCenter, data.GetColor);
        // The card clones the pooled model of the current character, so changing
        // m_CurrentCharacterID only affects cards built afterwards.
        shopElem.SetupCharacter(m_CurrentCharacterID, data, m_PooledCharacters[m_CurrentCharacterID], i_HolderAnimTime );

        if (!i_IsCenter)
        {
            Vector3 t_Scale = element.transform.localScale;
            t_Scale *= NOT_CENTERED_COLOR_SCALE_MOD;
            element.transform.localScale = t_Scale;
        }

        // Unload(false) releases the bundle but keeps the assets already loaded from it, which the
        // new card still uses.
        loadedBundle.Unload(false);
    }

    private void SetupAccessories(int i_Index)
    {
        float holderAnimTime = 0.0f;

        for (int i = m_AccessoryContainer.childCount - 1; i >= 0; i--)
        {
            if( i == 0)
            {
                holderAnimTime = m_AccessoryContainer.GetChild(i).GetComponent<ShopElement>().HolderAnimTime;
            }
            Destroy(m_AccessoryContainer.GetChild(i).gameObject);
        }

        //Create logic
        int index = (i_Index - 1).Wrap(0, ShopManager.AccessoriesCount - 1);
        CreateAccessoryElement(index, false, holderAnimTime);

        CreateAccessoryElement(i_Index, true, holderAnimTime);

        index = (i_Index + 1).Wrap(0, ShopManager.AccessoriesCount - 1);
        CreateAccessoryElement(index, false, holderAnimTime);
    }

    /// <summary>
    /// Resolves the accessory through its set. If that slot is null, the bundle is unloaded and no
    /// card is created, so the row then holds fewer than three cards.
    /// </summary>
    private void CreateAccessoryElement(int i_Index, bool i_IsCenter, float i_HolderAnimTime)
    {
        AssetBundle loadedBundle = null;
        AccessorySetData data = ShopManager.GetAccessorySetData(i_Index, ref loadedBundle);

        int accID = ShopManager.GetAccessoryIDInSet(i_Index);
        AccessoryData accData = data.m_Accessories[accID];
        if(accData == null)
        {
            loadedBundle.Unload(false);
            return;
        }

        var element = Instantiate(m_AccessoryPrefab, m_AccessoryContainer);

        int price = ShopManager.IsAccessoryBought(accData.m_ID) ? -1 : accData.m_Price;
        ShopElement shopElem = element.GetComponent<ShopElement>();
        // Accessory cards get no description text and use Setup's default outline colour.
        shopElem.Setup(price, data.m_Icon, "", i_IsCenter);
        shopElem.SetupAccessory(accData.m_Model, i_HolderAnimTime);

        if (!i_IsCenter)
        {
            Vector3 t_Scale = element.transform.localScale;
            t_Scale *= NOT_CENTERED_ACCESSORY_SCALE_MOD;
            element.transform.localScale = t_Scale;
        }

        loadedBundle.Unload(false);
    }

    /// <summary>
    /// Up and Down move between rows, and every other direction steps through the selected row,
    /// with Right stepping forward.
    /// </summary>
    protected override void OnAxisDown(InputDirection i_Direction, int i_ControllerID)
    {
        if(IsInputLocked)
        {
            return;
        }

        if (i_Direction == InputDirection.Up || i_Direction == InputDirection.Down)
        {
            int prevType = m_SelectedType;

            int newType = m_SelectedType;
            newType += i_Direction == InputDirection.Down ? 1 : -1;
            // On the accessories row (1), pressing Down gives 2, which clamps to COUNT minus 1,
            // that is 1. The type is unchanged, so no triggers fire.
            newType = Mathf.Clamp(newType, 0, (int)RewardType.COUNT - 1);

            if (prevType != newType)
            {
                SelectCategory(newType);
            }
        }
        else
        {
            ChangeElement(i_Direction == InputDirection.Right);
        }
        // The lock is set even when the clamp left the row unchanged.
        m_LockInputTimer = LOCK_INPUT_TIME;
    }

    protected override void OnAccept(int i_ControllerID, string i_ActionName, bool i_PlaySound = true)
    {
        base.OnAccept(i_ControllerID, i_ActionName, i_PlaySound);

        // Buys the centred item of the selected row; any selected type other than 0 is handled as
        // the accessories row.
        if (m_SelectedType == 0)
        {
            if (ShopManager.BuyColor(m_CurrentColor))
            {
                UpdateCoins();
                UpdateUnlocked();
                // Child 1 is the centred card, following the previous, centred, next creation
                // order.
                m_SkinContainer.GetChild(1).GetComponent<ShopElement>().SetBuy();
                int count = m_SkinContainer.childCount;
                // Coins have dropped, so affordability is recomputed on the cards of both rows.
                for (int i = 0; i < count; ++i)
                {
                    m_SkinContainer.GetChild(i).GetComponent<ShopElement>().ProcessPrice();
                }

                count = m_AccessoryContainer.childCount;
                for (int i = 0; i < count; ++i)
                {
                    m_AccessoryContainer.GetChild(i).GetComponent<ShopElement>().ProcessPrice();
                }
            }
        }
        else
        {
            if (ShopManager.BuyAccessory(m_CurrentAccessory))
            {
                UpdateCoins();
                UpdateUnlocked();
                m_AccessoryContainer.GetChild(1).GetComponent<ShopElement>().SetBuy();
                // Both rows are refreshed here too, since the shared coin total also affects the
                // colour cards.
                int count = m_SkinContainer.childCount;
                for (int i = 0; i < count; ++i)
                {
                    m_SkinContainer.GetChild(i).GetComponent<ShopElement>().ProcessPrice();
                }

                count = m_AccessoryContainer.childCount;
                for (int i = 0; i < count; ++i)
                {
                    m_AccessoryContainer.GetChild(i).GetComponent<ShopElement>().ProcessPrice();
                }
            }
        }
    }

    /// <summary>
    /// Creates one instance of each roster character's prefab, adds UICharacterSelector to it and
    /// deactivates it. The roster must already be loaded, and the array must already be sized to
    /// CharactersCount.
    /// </summary>
    private void CreateCharacterModels()
    {
        for (int i = 0; i < m_PooledCharacters.Length; ++i)
        {
            GameObject charGO = Instantiate(CharacterSelector.GetDataAt(i, -1).m_CharacterData.Prefab);
            m_PooledCharacters[i] = charGO;
            m_PooledCharacters[i].AddComponent<UICharacterSelector>();
            m_PooledCharacters[i].SetActive(false);
        }
    }

    public void UpdateCoins()
    {
        // The custom format pads to at least four digits: 75 becomes "0075", and 12345 stays
        // "12345".
        string coins = (Singleton<AchievementManager>.Instance.Coins).ToString("0000");
        LocalizationManager.LocalizeCustom(m_CoinsValueLabel, coins);
    }

    public void UpdateUnlocked()
    {
        // Shown as bought over total, for example "3/20".
        string sNumber = ShopManager.Bought.ToString() + "/" + ShopManager.Total.ToString();
        LocalizationManager.LocalizeCustom(m_UnlockedRewardsValueLabel, sNumber);
    }

    public override void Setup(int i_ControllerID)
    {
        // The roster is loaded first because CharactersCount and CreateCharacterModels depend on
        // it. It is unloaded again in OnFadeOutDone.
        CharacterSelector.LoadRoster();
        //  Instance the characters here.
        m_PooledCharacters = new GameObject[CharacterSelector.CharactersCount];
        // The preview starts on a random character; the integer Range excludes its upper bound, so
        // the index stays inside the array.
        m_CurrentCharacterID = UnityEngine.Random.Range(0, m_PooledCharacters.Length);

        base.Setup(i_ControllerID);

        GetComponentInChildren<UILegend>().Setup(i_ControllerID);

        //  LOCALIZE
        LocalizationManager.Localize(m_TitleLabel, LocID.Button_Shop);
        m_ColorsLabels.Localize(LocID.UI_AlternateColors);
        m_AccessoriesLabels.Localize(LocID.UI_Accessories);
        LocalizationManager.Localize(m_TitleLabel, LocID.Button_Shop);
        LocalizationManager.Localize(m_UnlockedRewardsLabel, LocID.Button_UnlockedContent);
        UpdateUnlocked();
        LocalizationManager.Localize(m_CoinsLabel, LocID.Ach_Aeolis_Coins);
        UpdateCoins();
        //  END LOCALIZATION

        CreateCharacterModels();

        // The colours row starts selected, and both rows are built only after the pool exists,
        // since the colour cards clone pooled models.
        SelectCategory(0);

        SetupColors(m_CurrentColor);
        SetupAccessories(m_CurrentAccessory);
    }

    protected override void OnBackButtonPressed(int i_ControllerID, bool i_PlaySound = true)
    {
        base.OnBackButtonPressed(i_ControllerID, i_PlaySound);
    }

    /// <summary>
    /// Unloads the roster before the base fade-out handling, then adds the main menu window.
    /// </summary>
    protected override void OnFadeOutDone()
    {
        CharacterSelector.UnloadRoster();
        base.OnFadeOutDone();
        WindowID id = WindowID.MainMenuWindow;
        Singleton<WindowManager>.Instance.AddWindow(id, -1, true);
    }
}
