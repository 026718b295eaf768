/*
 * Sets up the how-to-play screen for one controller: it picks a control scheme, shows only that
 * scheme's group of localized control labels and then returns to the main menu once fading out
 * ends. Setup resolves -1 to the main controller and checks for a keyboard first, then a PS4 pad.
 * Any other controller falls back to the generic group.
 */
using JALVIBEX.Input;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HowToPlayWindow : BaseNavigationWindow
{
    [Header("How To Play Window")]
    [SerializeField] private TextMeshProUGUI m_TitleLabel = null;
    [SerializeField] private TextMeshProUGUI m_VideoHoldLabel = null;
    [SerializeField] private TextMeshProUGUI m_VideoChargeLabel = null;
    [SerializeField] private TextMeshProUGUI m_VideoBlastLabel = null;

    [Header("Controls Info")]
    [SerializeField] private Info m_GenericInfo = null;
    [SerializeField] private Info m_KeyboardInfo = null;
    [SerializeField] private Info m_SwitchInfo = null;
    [SerializeField] private Info m_PS4Info = null;

    public override void Setup(int i_ControllerID)
    {
        base.Setup(i_ControllerID);

        ControlType type = ControlType.Generic;
        // -1 means no specific controller, so the main controller is used instead. If that is also
        // -1, the type stays Generic and the legend receives -1.
        int targetID = (i_ControllerID == -1) ? GameManager.MainControllerID : i_ControllerID;
        if (targetID != -1)
        {
            if (InputHelper.IsKeyboard(targetID))
            {
                type = ControlType.Keyboard;
            }
            else if (InputHelper.IsPS4Controller(targetID, false))
            {
                type = ControlType.PS4;
            }
        }
        
        GetComponentInChildren<UILegend>().Setup(targetID);

        // How to Play Window
        LocalizationManager.Localize(m_TitleLabel, LocID.Button_HowToPlay);
        
        LocalizationManager.Localize(m_VideoHoldLabel, LocID.UI_Hold);
        LocalizationManager.Localize(m_VideoChargeLabel, LocID.UI_Vacuum);
        LocalizationManager.Localize(m_VideoBlastLabel, LocID.UI_Blow);

        // All four groups are hidden first, so only the group that SetupInfo re-enables is visible
        // whatever state the prefab was saved in.
        m_GenericInfo.m_GroupGO.SetActive(false);
        m_KeyboardInfo.m_GroupGO.SetActive(false);
        m_SwitchInfo.m_GroupGO.SetActive(false);
        m_PS4Info.m_GroupGO.SetActive(false);
        
        // The parent object of each join-in/drop-out label is hidden. SetupInfo still localizes
        // that label, but it stays invisible because its parent is inactive.
        m_GenericInfo.m_JoinInDropOutLabel.transform.parent.gameObject.SetActive(false);
        m_KeyboardInfo.m_JoinInDropOutLabel.transform.parent.gameObject.SetActive(false);
        m_SwitchInfo.m_JoinInDropOutLabel.transform.parent.gameObject.SetActive(false);
        m_PS4Info.m_JoinInDropOutLabel.transform.parent.gameObject.SetActive(false);

        SetupInfo(GetInfoByControlType(type));
    }

    /// <summary>
    /// Any value without its own case, Generic included, maps to the generic group.
    /// </summary>
    private Info GetInfoByControlType(ControlType i_Type)
    {
        switch (i_Type)
        {
            case ControlType.Keyboard: return m_KeyboardInfo;
            case ControlType.Switch: return m_SwitchInfo;
            case ControlType.PS4: return m_PS4Info;
            default: return m_GenericInfo;
        }
    }

    private void SetupInfo(Info i_Info)
    {
        i_Info.m_GroupGO.SetActive(true);

        LocalizationManager.Localize(i_Info.m_HoldLabel, LocID.UI_Hold);
        LocalizationManager.Localize(i_Info.m_VacuumLabel, LocID.UI_Vacuum);
        LocalizationManager.Localize(i_Info.m_ReleaseLabel, LocID.UI_Release);
        LocalizationManager.Localize(i_Info.m_BlowLabel, LocID.UI_Blow);
        // The taunt label combines two localized strings as "Show Position / Taunt", so it uses
        // LocalizeCustom with the prebuilt text instead of a single key.
        LocalizationManager.LocalizeCustom(i_Info.m_TauntLabel, $"{LocalizationManager.GetString(LocID.UI_Show_Position)} / {LocalizationManager.GetString(LocID.UI_Taunt)}");
        LocalizationManager.Localize(i_Info.m_MoveLabel, LocID.Legend_Move);
        LocalizationManager.Localize(i_Info.m_JoinInDropOutLabel, LocID.Legend_JoinInDropOut);
    }

    protected override void OnFadeOutDone()
    {
        base.OnFadeOutDone();

        WindowID windowID = WindowID.MainMenuWindow;

        // When this window finishes fading out, it opens the main menu window in its place.
        Singleton<WindowManager>.Instance.AddWindow(windowID, -1, true);
    }
    #region Encapsulation
    /// <summary>
    /// Serializable so that each scheme's group and labels can be assigned in the inspector as one
    /// nested block.
    /// </summary>
    [System.Serializable] private class Info
    {
        public GameObject m_GroupGO;
        public TextMeshProUGUI m_HoldLabel;
        public TextMeshProUGUI m_VacuumLabel;
        public TextMeshProUGUI m_ReleaseLabel;
        public TextMeshProUGUI m_BlowLabel;
        public TextMeshProUGUI m_TauntLabel;
        public TextMeshProUGUI m_MoveLabel;
        public TextMeshProUGUI m_JoinInDropOutLabel;

        [Header("NAP")]
        public bool m_InverseControls = false;
        public Image m_HoldIMG = null;
        public Image m_ReleaseIMG = null;
        public Sprite m_NAPConfirmSprite = null;
    }
    private enum ControlType
    {
        Generic, Keyboard, Switch, PS4
    }
    #endregion
}
