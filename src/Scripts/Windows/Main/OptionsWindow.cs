/*
 * Runs the options menu: horizontal input changes one setting in GeneralOptionsManager, and
 * UpdateLabels then redraws every value label from that manager. Setup captures each label's
 * starting font and material, and UpdateLocalizedLabels restores them before re-localizing
 * whenever the language changes. Update repeats held vertical input and scrolls the list so the
 * selected row stays inside the viewport. Picking Clear Progress opens a confirmation popup whose
 * callbacks lock and unlock this window. Closing the window reopens the main menu and saves only
 * if a value was changed.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;
using JALVIBEXInput = JALVIBEX.Input;

public class OptionsWindow : BaseNavigationWindow
{
    #region Types

    /// <summary>
    /// The order of these members is the index into m_OptionInfos, and it must match the sibling
    /// order of the rows, because OnSelectableChanged turns a row's sibling index into an Option.
    /// </summary>
    private enum Option
    {
        Language,
        SFXVolume,
        MusicVolume,
        XInput,
        Resolution,
        Vibration,
        VSync,
        Quality,
        Effects,
        Monitor,
        Region,
        ClearProgress,

    }

    /// <summary>
    /// Per-row references. The hidden arrays are filled by SetInitialInfos, with one entry per
    /// MultiText element, and ResetFontInfos reads them back by the same index.
    /// </summary>
    [Serializable]
    private class OptionInfo
    {
        public Animator m_Animator;
        public MultiText m_TitleLabels;
        public MultiText m_Labels;

        [HideInInspector]
        public TMP_FontAsset[] m_TitleInitialFontAssets;
        [HideInInspector]
        public Material[] m_TitleInitialMaterials;

        [HideInInspector]
        public TMP_FontAsset[] m_OptionsInitialFontAssets;
        [HideInInspector]
        public Material[] m_OptionsInitialMaterials;
    }

    /// <summary>
    /// Pairs a language with its flag sprite. GetFlag returns the sprite of the first entry whose
    /// code matches the current language.
    /// </summary>
    [Serializable]
    private class FlagInfo
    {
        public Sprite m_Flag;
        public SystemLanguage m_LanguageCode = SystemLanguage.Unknown;
    }

    #endregion

    /// <summary>
    /// Step applied per left or right press. For example, SFX at 0.35 goes to 0.40 on Right, which
    /// UpdateLabels shows as "40%".
    /// </summary>
    private const float VOLUME_INCREMENT = 0.05f;

    [Header("Options")]
    [SerializeField]
    private TextMeshProUGUI m_VersionLabel = null;
    [SerializeField]
    private UILegend m_UILegend = null;
    [SerializeField, JALVIBEX.Attributes.FollowEnum(typeof(Option))]
    private OptionInfo[] m_OptionInfos = null;

    [Header("Localization")]
    [SerializeField]
    private TextMeshProUGUI m_TitleLabel = null;

    [Header("Language")]
    [SerializeField]
    private Image m_LanguageFlag = null;
    [SerializeField, ListName]
    private FlagInfo[] m_FlagInfos = null;

    [Header("Platform Specific")]
    [SerializeField]
    private GameObject[] m_PCOnly = null;
    [SerializeField]
    private GameObject[] m_ConsolesOnly = null;
    [SerializeField]
    private GameObject[] m_WindowsOnly = null;


    [Header("Demo")]
    [SerializeField]
    private GameObject[] m_ButtonToDisableDemo = null;

    [Header("Scroll List")]
    [SerializeField]
    private RectTransform m_ScrollListContent = null;
    [SerializeField]
    private RectTransform m_ScrollKnob = null;
    [SerializeField]
    private RectTransform m_ScrollBackground = null;

    /// <summary>
    /// Stored by Setup so that UpdateLocalizedLabels can set up the legend again for the same
    /// controller after a language change.
    /// </summary>
    private int m_ControllerID = 0;
    /// <summary>
    /// Index of the highlighted row as an Option value. It is set from the selected row's sibling
    /// index.
    /// </summary>
    private int m_CurrentOption = 0;

    /// <summary>
    /// -1 means no row has been highlighted yet, so UpdateOptions skips the unselect trigger on its
    /// first call.
    /// </summary>
    private int m_LastOption = -1;
    /// <summary>
    /// Divisor for the scroll knob. Knob positions run from 0 to 9, so there are 10 steps, not one
    /// per Option member.
    /// </summary>
    private int m_TotalOptions = 10;

    private TMP_FontAsset m_TitleInitialFontAsset = null;
    private Material m_TitleInitialMaterial = null;
    private TMP_FontAsset m_InitialCancelFontAsset = null;
    private Material m_InitialCancelMaterial = null;
    private TMP_FontAsset m_InitialSelectFontAsset = null;
    private Material m_InitialSelectMaterial = null;

    private const float UPDATE_INPUT_DELAY = 0.5f;
    private const float SCROLL_SPEED = 2000;
    private const float SCROLL_UPDATE_INPUT = 0.05f;

    /// <summary>
    /// Time left before the next repeat while the stick is held. It starts at the 0.5 s initial
    /// hold delay and drops to the 0.05 s repeat interval once repeating.
    /// </summary>
    private float m_InputDelay = UPDATE_INPUT_DELAY;
    /// <summary>
    /// Set by any value change. OnFadeOutDone saves only when it is true.
    /// </summary>
    private bool m_NeedSave = false;
    /// <summary>
    /// Set when the clear-progress popup is confirmed. OnConfirmationFadeOutDone reads it and then
    /// clears it.
    /// </summary>
    private bool m_ClearSave = false;

    /// <summary>
    /// Buffers reused every frame by GetWorldCorners. Index 0 is the bottom-left corner and index 1
    /// is the top-left corner, which the Y properties below rely on.
    /// </summary>
    private Vector3[] m_ScrollListCorners = new Vector3[4];
    private Vector3[] m_ElementCorners = new Vector3[4];
    private bool m_AxisIsHeld = false;
    private bool m_UpdateScrollInput = false;
    /// <summary>
    /// Knob step from 0 to 9 set in Select. Several options share or skip steps, so it is not the
    /// Option value.
    /// </summary>
    private int m_CurrentSelection = 0;
    private RectTransform m_ScrollListParent = null;
    private RectTransform m_ElementRT = null;
    private Vector2 m_InitialScrollPosition = Vector2.zero;

    private float ScrollListBottomY { get { return m_ScrollListCorners[0].y; } }
    private float ScrollListTopY { get { return m_ScrollListCorners[1].y; } }
    private float ElementBottomY { get { return m_ElementCorners[0].y; } }
    private float ElementTopY { get { return m_ElementCorners[1].y; } }
    /// <summary>
    /// A negative value means the selected row's top is above the viewport's top. The factor of 100
    /// only scales the value and does not change its sign, which is all Update tests.
    /// </summary>
    private float TopDiff { get { return (ScrollListTopY - ElementTopY) * 100; } }
    private float BottomDiff { get { return (ElementBottomY - ScrollListBottomY) * 100; } }
    protected override bool NavigateWithMainOnly => false;

    // --- Monobehaviour Methods ---

    protected override void Start()
    {
        // Platform-specific objects: the Windows and PC groups are always shown and the console
        // group is always hidden.
        base.Start();
        for (int i = 0; i < m_WindowsOnly.Length; i++)
        {
            m_WindowsOnly[i].SetActive(true);
        }
        for (int i = 0; i < m_PCOnly.Length; i++)
        {
            m_PCOnly[i].SetActive(true);
        }
        for (int i = 0; i < m_ConsolesOnly.Length; i++)
        {
            m_ConsolesOnly[i].SetActive(false);
        }

        m_VersionLabel.text = "v" + Application.version;

        // Paired with the unsubscribe in OnDestroy so that a destroyed window is not called on
        // language changes.
        LocalizationManager.m_OnLanguageChanged += UpdateLocalizedLabels;

        // The content's parent acts as the viewport. Its corners are compared with the selected
        // row's corners in Update.
        m_ScrollListParent = m_ScrollListContent.parent.GetComponent<RectTransform>();
        m_InitialScrollPosition = m_ScrollListContent.anchoredPosition;

        // Runs before UpdateLabels below, which reads ResolutionText.
        Singleton<GeneralOptionsManager>.Instance.ProcessResolutions();

        m_CurrentOption = 0;

        // The loop stops before MusicVolume, so with m_CurrentOption at 0 it only sends Unselected
        // to the SFXVolume row.
        for (int i = 0; i < (int)Option.MusicVolume; i++)
        {
            if (i != m_CurrentOption)
            {
                m_OptionInfos[i].m_Animator.SetTrigger(UNSELECTED_HASH);
            }
        }

        // UpdateLocalizedLabels resets fonts from the arrays that SetInitialInfos fills, so Setup
        // must already have run by this point.
        UpdateLocalizedLabels();
        UpdateLabels();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        LocalizationManager.m_OnLanguageChanged -= UpdateLocalizedLabels;
    }

    protected override void Update()
    {
        base.Update();

        // During any transition the repeat state is reset, so a stick held through the transition
        // starts again from the full 0.5 s delay.
        if (m_IsInTransition || IsInPageTransition)
        {
            m_InputDelay = UPDATE_INPUT_DELAY;
            m_UpdateScrollInput = false;
            return;
        }

        float verticalAxis = JALVIBEXInput.InputHelper.GetAxisY(m_MainControllerID);

        if (verticalAxis > JALVIBEXInput.InputHelper.DEAD_ZONE_VALUE)
        {
            CustomAxisCheck(JALVIBEXInput.InputDirection.Up);
        }
        else if (verticalAxis < -JALVIBEXInput.InputHelper.DEAD_ZONE_VALUE)
        {
            CustomAxisCheck(JALVIBEXInput.InputDirection.Down);
        }
        else
        {
            // The stick is inside the dead zone, so auto-repeat is reset and the next hold waits
            // the full initial delay again.
            m_InputDelay = UPDATE_INPUT_DELAY;
            m_UpdateScrollInput = false;
            m_AxisIsHeld = false;
        }

        // Corners are refreshed every frame because the content moves while scrolling. The element
        // corners keep their last values until a row has been selected.
        m_ScrollListParent.GetWorldCorners(m_ScrollListCorners);
        if (m_ElementRT != null)
        {
            m_ElementRT.GetWorldCorners(m_ElementCorners);
        }

        float topDiff = TopDiff;
        float bottomDiff = BottomDiff;

        // Moves the content a fixed 2000 units per second, about 33 per frame at 60 fps. It keeps
        // moving each frame until the row's edge is back inside the viewport, and the top edge is
        // checked first.
        if (topDiff < 0)
        {
            Vector2 pos = m_ScrollListContent.anchoredPosition;
            pos.y -= (SCROLL_SPEED * Time.deltaTime);
            m_ScrollListContent.anchoredPosition = pos;
        }
        else if (bottomDiff < 0)
        {
            Vector2 pos = m_ScrollListContent.anchoredPosition;
            pos.y += (SCROLL_SPEED * Time.deltaTime);
            m_ScrollListContent.anchoredPosition = pos;
        }
    }

    // --- Methods ---

    private void SetInitialInfos()
    {
        // Records the fonts and shared materials the labels had before any localization, so
        // ResetFontInfos can restore them.
        m_TitleInitialFontAsset = m_TitleLabel.font;
        m_TitleInitialMaterial = m_TitleLabel.fontSharedMaterial;

        m_InitialCancelFontAsset = m_UILegend.CancelLabel.font;
        m_InitialCancelMaterial = m_UILegend.CancelLabel.fontSharedMaterial;

        m_InitialSelectFontAsset = m_UILegend.HorizontalNavigationLabel.font;
        m_InitialSelectMaterial = m_UILegend.HorizontalNavigationLabel.fontSharedMaterial;

        //Initial Fonts
        for (int i = 0; i < m_OptionInfos.Length; i++)
        {
            // The arrays are sized from each MultiText's own length, which ResetFontInfos relies
            // on when it indexes them with the same j.
            int titleItems = m_OptionInfos[i].m_TitleLabels.Length;
            m_OptionInfos[i].m_TitleInitialFontAssets = new TMP_FontAsset[titleItems];
            m_OptionInfos[i].m_TitleInitialMaterials = new Material[titleItems];

            for (int j = 0; j < titleItems; j++)
            {
                TextMeshProUGUI text = m_OptionInfos[i].m_TitleLabels.GetTextAssetAt<TextMeshProUGUI>(j);
                m_OptionInfos[i].m_TitleInitialFontAssets[j] = text.font;
                m_OptionInfos[i].m_TitleInitialMaterials[j] = text.fontSharedMaterial;
            }

            int optionsVariants = m_OptionInfos[i].m_Labels.Length;
            m_OptionInfos[i].m_OptionsInitialFontAssets = new TMP_FontAsset[optionsVariants];
            m_OptionInfos[i].m_OptionsInitialMaterials = new Material[optionsVariants];

            for (int j = 0; j < optionsVariants; j++)
            {
                TextMeshProUGUI text = m_OptionInfos[i].m_Labels.GetTextAssetAt<TextMeshProUGUI>(j);
                m_OptionInfos[i].m_OptionsInitialFontAssets[j] = text.font;
                m_OptionInfos[i].m_OptionsInitialMaterials[j] = text.fontSharedMaterial;
            }
        }
    }

    public override void Setup(int i_ControllerID)
    {
        base.Setup(i_ControllerID);

        // Runs before any UpdateLocalizedLabels call, which would otherwise read the per-option
        // font arrays while they are still null.
        SetInitialInfos();

        m_ControllerID = i_ControllerID;
        m_UILegend.Setup(i_ControllerID);
    }

    protected override void Select(int i_ControllerID, JALVIBEXInput.InputDirection i_Direction)
    {
        // Left and right change the highlighted value before the base class handles the input.
        if (i_Direction == JALVIBEXInput.InputDirection.Left)
            ChangeOptionValue((Option)m_CurrentOption, false);
        else if (i_Direction == JALVIBEXInput.InputDirection.Right)
            ChangeOptionValue((Option)m_CurrentOption, true);

        base.Select(i_ControllerID, i_Direction);

        // The knob step is read after base.Select, using whatever m_CurrentOption holds at that
        // point. Vibration and VSync both map to step 5, and Region uses 8.
        if (i_Direction == JALVIBEXInput.InputDirection.Up || i_Direction == JALVIBEXInput.InputDirection.Down)
        {
            if (CurrentSelectable != null)
            {
                switch( (Option)m_CurrentOption)
                {
                    case Option.Language: m_CurrentSelection = 0; break;
                    case Option.SFXVolume: m_CurrentSelection = 1; break;
                    case Option.MusicVolume: m_CurrentSelection = 2; break;
                    case Option.XInput: m_CurrentSelection = 3; break;
                    case Option.Resolution: m_CurrentSelection = 4; break;
                    case Option.Vibration: m_CurrentSelection = i_Direction == JALVIBEXInput.InputDirection.Up ? 5 : 5; break;
                    case Option.VSync: m_CurrentSelection = 5; break;
                    case Option.Quality: m_CurrentSelection = 6; break;
                    case Option.Effects: m_CurrentSelection = 7; break;
                    case Option.Region: m_CurrentSelection = 8; break;
                    case Option.ClearProgress: m_CurrentSelection = 9; break;
                }
            }

            UpdateKnob();
        }
    }

    /// <summary>
    /// Marks the settings as needing a save, plays the arrow sound and changes one setting through
    /// GeneralOptionsManager. It then plays the row's left or right animation and redraws every
    /// value label. An option without a case, such as ClearProgress, still sets m_NeedSave and
    /// plays the animation.
    /// </summary>
    private void ChangeOptionValue(Option i_Option, bool i_Increase)
    {
        m_NeedSave = true;

        WwiseManager.Play(SoundID.ui_menu_arrow_small);

        switch (i_Option)
        {
            case Option.Language:
                {
                    LocalizationManager.SelectNextLanguage(i_Increase);
                    // Copies the newly selected language back into the options manager so it is
                    // part of what gets saved.
                    Singleton<GeneralOptionsManager>.Instance.Language = LocalizationManager.CurrentLanguage;
                }
                break;
            case Option.SFXVolume:
                {
                    float value = Singleton<GeneralOptionsManager>.Instance.SFXVolume;
                    value = i_Increase ? value + VOLUME_INCREMENT : value - VOLUME_INCREMENT;
                    Singleton<GeneralOptionsManager>.Instance.SFXVolume = value;
                }
                break;
            case Option.MusicVolume:
                {
                    float value = Singleton<GeneralOptionsManager>.Instance.MusicVolume;
                    value = i_Increase ? value + VOLUME_INCREMENT : value - VOLUME_INCREMENT;
                    Singleton<GeneralOptionsManager>.Instance.MusicVolume = value;
                }
                break;
            case Option.XInput:
                {
                    // The input helper's flag is flipped first, then the manager is told to
                    // update. UpdateLabels reads the flag back from InputHelper.IsXInput.
                    JALVIBEXInput.InputHelper.ToggleXInput();
                    Singleton<GeneralOptionsManager>.Instance.UpdateXInput();
                }
                break;
            case Option.Resolution:
                {
                    Singleton<GeneralOptionsManager>.Instance.UpdateResolution(i_Increase);
                }
                break;
            case Option.Vibration:
                {
                    Singleton<GeneralOptionsManager>.Instance.UpdateVibration(i_Increase);
                }
                break;
            case Option.VSync:
                {
                    Singleton<GeneralOptionsManager>.Instance.UpdateVSync(i_Increase);
                }
                break;
            case Option.Quality:
                {
                    Singleton<GeneralOptionsManager>.Instance.UpdateQuality(i_Increase);
                }
                break;
            case Option.Effects:
                {
                    Singleton<GeneralOptionsManager>.Instance.UpdateImageEffects(i_Increase);
                }
                break;
            case Option.Monitor:
                {
                    Singleton<GeneralOptionsManager>.Instance.UpdateMonitor(i_Increase);
                }
                break;
            case Option.Region:
                {
                    Singleton<GeneralOptionsManager>.Instance.UpdateRegion(i_Increase);
                }
                break;
        }

        m_OptionInfos[(int)i_Option].m_Animator.SetTrigger(i_Increase ? RIGHT_HASH : LEFT_HASH);
        UpdateLabels();
    }

    /// <summary>
    /// Builds the value text for each row from the options manager and writes it into that row's
    /// labels. The Language and ClearProgress rows have no value text and are skipped.
    /// </summary>
    private void UpdateLabels()
    {
        string optionText = "";

        for (int i = 0; i < m_OptionInfos.Length; i++)
        {
            Option option = (Option)i;

            bool updateInfo = true;
            switch (option)
            {
                case Option.Language:
                    updateInfo = false;
                    break;
                case Option.SFXVolume:
                    float volume = Singleton<GeneralOptionsManager>.Instance.SFXVolume;
                    // A volume at or below 0 shows the localized OFF string. Otherwise it shows a
                    // whole percent, so 0.05 becomes "5%".
                    optionText = volume <= 0f ? LocalizationManager.GetString(LocID.Setting_OFF) : (volume * 100).ToString("F0") + "%";
                    break;
                case Option.MusicVolume:
                    volume = Singleton<GeneralOptionsManager>.Instance.MusicVolume;
                    optionText = volume <= 0f ? LocalizationManager.GetString(LocID.Setting_OFF) : (volume * 100).ToString("F0") + "%";
                    break;
                case Option.XInput:
                    optionText = JALVIBEXInput.InputHelper.IsXInput ? LocalizationManager.GetString(LocID.Setting_ON) : LocalizationManager.GetString(LocID.Setting_OFF);
                    break;
                case Option.Resolution:
                    optionText = Singleton<GeneralOptionsManager>.Instance.ResolutionText;
                    break;
                case Option.Vibration:
                    optionText = Singleton<GeneralOptionsManager>.Instance.VibrationEnabled ? LocalizationManager.GetString(LocID.Setting_ON) : LocalizationManager.GetString(LocID.Setting_OFF);
                    break;
                case Option.VSync:
                    optionText = Singleton<GeneralOptionsManager>.Instance.VSyncEnabled ? LocalizationManager.GetString(LocID.Setting_ON) : LocalizationManager.GetString(LocID.Setting_OFF);
                    break;
                case Option.Quality:
                    optionText = Singleton<GeneralOptionsManager>.Instance.QualityPresetText;
                    break;
                case Option.Effects:
                    optionText = Singleton<GeneralOptionsManager>.Instance.ImageEffectsEnabled ? LocalizationManager.GetString(LocID.Setting_ON) : LocalizationManager.GetString(LocID.Setting_OFF);
                    break;
                case Option.Monitor:
                    optionText = Singleton<GeneralOptionsManager>.Instance.MonitorID.ToString();
                    break;
                case Option.Region:
                    optionText = Singleton<GeneralOptionsManager>.Instance.CurrentDisplayedRegion;
                    break;
                case Option.ClearProgress:
                    updateInfo = false;
                    break;
            }

            if (updateInfo)
            {
                m_OptionInfos[i].m_Labels.LocalizeCustom(optionText);
            }
        }
    }

    /// <summary>
    /// Sends Unselected to the previous row and Selected to the current one, then remembers the
    /// current row for the next call.
    /// </summary>
    private void UpdateOptions()
    {
        if (m_LastOption != -1)
        {
            m_OptionInfos[m_LastOption].m_Animator.SetTrigger(UNSELECTED_HASH);
        }
        m_OptionInfos[m_CurrentOption].m_Animator.SetTrigger(SELECTED_HASH);

        m_LastOption = m_CurrentOption;
    }

    /// <summary>
    /// Called at start and on every language change. It restores the original fonts first, so each
    /// localization starts from the same base fonts, then sets up the legend again, re-localizes
    /// the titles and swaps the flag.
    /// </summary>
    private void UpdateLocalizedLabels()
    {
        ResetFontInfos();

        m_UILegend.Setup(m_ControllerID);

        m_TitleLabel.Localize(LocID.Title_Options);
        for (int i = 0; i < m_OptionInfos.Length; i++)
        {
            // COUNT acts as "no title". An index with no matching Option keeps it and its title is
            // left untouched.
            LocID locID = LocID.COUNT;

            switch ((Option)i)
            {
                case Option.Language: locID = LocID.Setting_Language; break;
                case Option.SFXVolume: locID = LocID.Setting_SFXVolume; break;
                case Option.MusicVolume: locID = LocID.Setting_MusicVolume; break;
                case Option.XInput: locID = LocID.Setting_XInput; break;
                case Option.Resolution: locID = LocID.Setting_Resolution; break;
                case Option.Vibration: locID = LocID.Setting_Vibration; break;
                case Option.VSync: locID = LocID.Setting_VSync; break;
                case Option.Quality: locID = LocID.Setting_Quality; break;
                case Option.Effects: locID = LocID.Setting_ImageEffects; break;
                case Option.Monitor: locID = LocID.Setting_Monitor; break;
                case Option.Region: locID = LocID.Setting_Region; break;
                case Option.ClearProgress: locID = LocID.Setting_ClearProgress; break;
            }

            if (locID != LocID.COUNT)
            {
                m_OptionInfos[i].m_TitleLabels.Localize(locID);
            }
        }

        // Set to null when no FlagInfo matches the current language.
        m_LanguageFlag.sprite = GetFlag();
    }

    /// <summary>
    /// Puts back the fonts and shared materials recorded by SetInitialInfos on the title, the
    /// legend labels and every option label.
    /// </summary>
    private void ResetFontInfos()
    {
        m_TitleLabel.font = m_TitleInitialFontAsset;
        m_TitleLabel.fontSharedMaterial = m_TitleInitialMaterial;

        m_UILegend.CancelLabel.font = m_InitialCancelFontAsset;
        m_UILegend.CancelLabel.fontSharedMaterial = m_InitialCancelMaterial;

        m_UILegend.HorizontalNavigationLabel.font = m_InitialSelectFontAsset;
        m_UILegend.HorizontalNavigationLabel.fontSharedMaterial = m_InitialSelectMaterial;

        //Initial Fonts
        for (int i = 0; i < m_OptionInfos.Length; i++)
        {
            int titleItems = m_OptionInfos[i].m_TitleLabels.Length;
            for (int j = 0; j < titleItems; j++)
            {
                TextMeshProUGUI text = m_OptionInfos[i].m_TitleLabels.GetTextAssetAt<TextMeshProUGUI>(j);
                text.font = m_OptionInfos[i].m_TitleInitialFontAssets[j];
                text.fontSharedMaterial = m_OptionInfos[i].m_TitleInitialMaterials[j];
            }

            int optionsVariants = m_OptionInfos[i].m_Labels.Length;
            for (int j = 0; j < optionsVariants; j++)
            {
                TextMeshProUGUI text = m_OptionInfos[i].m_Labels.GetTextAssetAt<TextMeshProUGUI>(j);
                text.font = m_OptionInfos[i].m_OptionsInitialFontAssets[j];
                text.fontSharedMaterial = m_OptionInfos[i].m_OptionsInitialMaterials[j];
            }
        }
    }

    private Sprite GetFlag()
    {
        SystemLanguage currentLanguage = LocalizationManager.CurrentLanguage;

        for (int i = 0; i < m_FlagInfos.Length; i++)
        {
            if(m_FlagInfos[i].m_LanguageCode == currentLanguage)
            {
                return m_FlagInfos[i].m_Flag;
            }
        }

        return null;
    }

    /// <summary>
    /// Only acts while this window is active. The new row becomes the element that Update keeps
    /// scrolled into view, and its sibling index becomes the current Option.
    /// </summary>
    protected override void OnSelectableChanged(Selectable i_NextSelectable)
    {
        if (m_IsActiveWindow)
        {
            if (i_NextSelectable != null)
            {
                m_ElementRT = i_NextSelectable.GetComponent<RectTransform>();
                m_CurrentOption = i_NextSelectable.transform.GetSiblingIndex();
                UpdateOptions();
            }

            base.OnSelectableChanged(i_NextSelectable);
        }
    }

    /// <summary>
    /// Accept only does something on the Clear Progress row. It remembers the selected row for this
    /// page, locks the window and opens the confirmation popup with No preselected.
    /// </summary>
    protected override void OnAccept(int i_ControllerID, string i_ActionName, bool i_PlaySound = true)
    {
        if (m_CurrentOption == (int)Option.ClearProgress)
        {
            PlayAcceptSound();

            m_LastSelectedGOPerPages[m_CurrentPage] = CurrentSelectable.gameObject;
            Lock(true, true);
            Singleton<WindowManager>.Instance.AddWindow(WindowID.SelectSidesConfirmationPopup, -1, true);
            SelectSidesConfirmationWindow window = (SelectSidesConfirmationWindow)Singleton<WindowManager>.Instance.GetWindow(WindowID.SelectSidesConfirmationPopup);
            window.Setup(m_MainControllerID);
            window.OverrideMessage(LocalizationManager.GetString(LocID.UI_ClearProgressWarning));
            window.SetButtonNo();
            // Both handlers are added to the popup each time it is opened here.
            window.m_OnClickYes += OnConfirmationClickYes;
            window.m_OnFadeOutDone += OnConfirmationFadeOutDone;
        }
    }

    /// <summary>
    /// After fading out, this adds the main menu window and saves only if a setting was changed
    /// during this visit.
    /// </summary>
    protected override void OnFadeOutDone()
    {
        base.OnFadeOutDone();
        WindowID parent = WindowID.MainMenuWindow;
        Singleton<WindowManager>.Instance.AddWindow(parent, 0);


        MainMenuWindow menu = (MainMenuWindow)Singleton<WindowManager>.Instance.GetWindow(parent);

        if (m_NeedSave)
        {
            Singleton<GeneralOptionsManager>.Instance.Save();
        }
    }

    /// <summary>
    /// m_ClearSave is set before the popup is closed, so the fade-out callback knows the player
    /// confirmed.
    /// </summary>
    private void OnConfirmationClickYes()
    {
        m_ClearSave = true;
        Singleton<WindowManager>.Instance.CloseWindow(WindowID.SelectSidesConfirmationPopup, false);
        PlayAcceptSound();
        Singleton<GeneralOptionsManager>.Instance.ClearProgress();
    }

    /// <summary>
    /// Runs whenever the popup finishes fading out, whether confirmed or not. After a confirm it
    /// shows the erased message and points the selection to return to at the Clear Progress row. It
    /// always unlocks the window and resets the flag.
    /// </summary>
    private void OnConfirmationFadeOutDone()
    {
        if (m_ClearSave)
        {
            MessageWindow.Show(GameManager.MainControllerID, LocalizationManager.GetString(LocID.Text_GameProgressErased), OnMessageFadeOutDone);
            m_LastSelected = m_OptionInfos[(int)Option.ClearProgress].m_Animator.gameObject;
        }

        Lock(false, false);
        m_ClearSave = false;
    }

    /// <summary>
    /// Restores selection once the erased-progress message has faded out.
    /// </summary>
    private void OnMessageFadeOutDone()
    {
        SetLastSelected(false);
    }

    /// <summary>
    /// Auto-repeat for a held stick. The first 0.5 s only counts down, then OnAxisDown fires every
    /// 0.05 s. For example, a move fires at about 0.55 s, then at 0.60 s, and so on, about 20 per
    /// second.
    /// </summary>
    private void CustomAxisCheck(JALVIBEXInput.InputDirection i_Direction)
    {
        if (m_IsInTransition || IsInPageTransition || !m_IsActiveWindow)
        {
            return;
        }

        if (!m_UpdateScrollInput)
        {
            m_InputDelay -= Time.deltaTime;
            if (m_InputDelay <= 0)
            {
                m_UpdateScrollInput = true;
                m_InputDelay = SCROLL_UPDATE_INPUT;
            }
        }
        else
        {
            m_InputDelay -= Time.deltaTime;
            if (m_InputDelay <= 0)
            {
                m_InputDelay = SCROLL_UPDATE_INPUT;
                OnAxisDown(i_Direction, m_MainControllerID);
            }
        }
    }

    /// <summary>
    /// Maps the knob step from 0 to 9 to a position between the top and bottom of the background,
    /// with half the knob's height kept clear at each end. For example, step 4 gives 4 / 9 ≈ 0.44,
    /// which is passed to Scale with maxPos first so that step 0 pairs with the top.
    /// </summary>
    private void UpdateKnob()
    {
        float currentSelectionInPerc = (float)m_CurrentSelection / ((float)m_TotalOptions - 1f);

        float height = m_ScrollBackground.sizeDelta.y * 0.5f;
        float halfKnobHeight = m_ScrollKnob.sizeDelta.y * 0.5f;
        float maxPos = height - halfKnobHeight;
        float minPos = -height + halfKnobHeight;

        Vector2 pos = m_ScrollKnob.anchoredPosition;
        pos.y = JALVIBEXUtils.Scale(currentSelectionInPerc, 0f, 1f, maxPos, minPos);

        m_ScrollKnob.anchoredPosition = pos;
    }
}
