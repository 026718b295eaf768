/*
 * Shows the title screen and waits for the first press from any controller. While the window is
 * active and no transition is running, an action or start press plays a confirm sound, makes the
 * pressing controller the main controller, asks the game manager for the main menu, raises the
 * static transition flag and closes the window. A cancel press opens the quit popup instead. Awake
 * clears the flag, so each new title screen starts out accepting input.
 */
using UnityEngine;
using UnityEngine.UI;
using Rewired;
using TMPro;
using JALVIBEX.UI;
using JALVIBEX.UI.BD;
using JALVIBEX.Input;

public class TitleScreen : BaseWindow
{
    #region Static members
    /// <summary>
    /// Static so other code can read it through IsInTitleTransition without a reference to the
    /// window. Once a press is accepted, it also keeps later frames from handling another press
    /// while the window closes.
    /// </summary>
    private static bool m_IsInTitleTransition;
    
    public static bool IsInTitleTransition
    {
        get { return m_IsInTitleTransition; }
    }
    #endregion

    #region SerializedFields
    [Header("Localization")]
    [SerializeField] private TextMeshProUGUI m_PressStartLabel;
    [Header("NAP")]
    [SerializeField] private GameObject m_NAPLogo;
    [SerializeField] private Image m_NAPATLogoIMG;
    [SerializeField] private Sprite m_ATLogoNAP;
    [SerializeField] private TMP_SpriteAsset m_NAPSpriteAsset;
    #endregion

    #region BaseWindow
    protected override void Awake()
    {
        base.Awake();
        m_IsInTitleTransition = false;
        LocalizationManager.Localize(m_PressStartLabel, LocID.UI_PressAnyButtonToPlay);
        m_NAPLogo.SetActive(false);
    }

    protected override void Update()
    {
        base.Update();
        if (m_IsActiveWindow)
        {
            if (!m_IsInTitleTransition)
            {
                if (!m_IsInTransition)
                {
                    int controllerID;
                    // The || short-circuits, so AnyStartDown is only checked when no action press
                    // was found, and controllerID comes from whichever helper returned true.
                    if (InputHelper.AnyActionDown(out controllerID) || InputHelper.AnyStartDown(out controllerID))
                    {
                        WwiseManager.Play(SoundID.ui_menu_navigation_forward_important);
                        GameManager.Instance.SetMainControllerID(controllerID);
                        GameManager.Instance.SetMainMenu();
                        // Set before Close, so any Update that runs while the window is still
                        // active skips all input from then on.
                        m_IsInTitleTransition = true;
                        Close();
                    }
                    else if (InputHelper.AnyCancelDown())
                    {
                        // Only the popup is added here; Close is not called, so the title window
                        // stays in place beneath it.
                        WindowManager.Instance.AddWindow(WindowID.QuitPopup);
                    }
                }
            }
        }
    }
    #endregion
}
