using JALVIBEX;
using TMPro;
using UnityEngine;

public class SelectSidesConfirmationWindow : BaseNavigationWindow
{
    [SerializeField] private GameObject m_ButtonNo;

    //  LOCALIZATION
    [Header("Localization")]
    [SerializeField] private TextMeshProUGUI m_TitleLabel;
    [SerializeField] private MultiText m_YesLabels;
    [SerializeField] private MultiText m_NoLabels;

    //  Public Variables.
    public System.Action m_OnClickYes;
    public System.Action m_OnFadeOutDone;

    protected override bool PlayInOutSound
    {
        get { return true; }
    }

    protected override bool NavigateWithMasterOnly
    {
        get { return false; }
    }

    protected override void Awake()
    {
        base.Awake();

        // Move it far away from the camera to ensure it's not visible. It'll be moved back to its place
        // when flying in.
        transform.position = Vector3.back * 750.0f;

        LocalizationManager.Localize(m_TitleLabel, LocID.UI_ReadyQuestion);

        //  LOCALIZE
        m_YesLabels.Localize(LocID.Button_Yes);
        m_NoLabels.Localize(LocID.Button_No);

        //We start confirming and locking the rooms
        if (OnlineManager.IsConnected && OnlineManager.IsMaster)
        {
            OnlineManager.Confirming = true;
        }
    }

    protected override void PlayNavigateSound()
    {
        WwiseManager.Play(SoundID.ui_menu_button_change_selection);
    }

    public void OverrideMessage(string i_Message)
    {
        LocalizationManager.LocalizeCustom(m_TitleLabel, i_Message);
    }

    public void OnClickYes()
    {
        m_OnClickYes?.Invoke();
    }

    public void OnClickNo()
    {
        Close();
    }

    //  This function is called by event.
    public void SetButtonNo()
    {
        m_FirstSelected = m_ButtonNo;
    }

    protected override void OnAccept(int i_ControllerID, string i_ActionName, bool i_PlaySound = true)
    {
        base.OnAccept(i_ControllerID, i_ActionName, false);

        if (CurrentSelectable != null && CurrentSelectable.name.EndsWith("No"))
        {
            PlayCancelSound();
        }
    }

    protected override void OnFadeOutDone()
    {
        base.OnFadeOutDone();

        m_OnFadeOutDone?.Invoke();

        //If we are in a multiplayer game, when we press no we close the window and remove the confirmation, allowing other menus
        if (OnlineManager.IsConnected && OnlineManager.IsMaster)
        {
            OnlineManager.Confirming = false;
        }
    }
}
