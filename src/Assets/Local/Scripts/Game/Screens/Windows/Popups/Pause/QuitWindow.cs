/*
 * Shows a yes/no confirmation for leaving the game, localized once in Awake; Quit exits the whole
 * application.
 */
using JALVIBEX;
using TMPro;
using UnityEngine;

public class QuitWindow : BaseNavigationWindow
{
    private bool m_IsQuitting;

    //Localization
    [Header("Localization")]
    [SerializeField]
    private TextMeshProUGUI m_TitleLabel = null;

    [SerializeField]
    private MultiText m_YesLabels = null;

    [SerializeField]
    private MultiText m_NoLabels = null;

    /// <summary>
    /// Any controller may navigate it, not only the main one.
    /// </summary>
    protected override bool NavigateWithMainOnly { get { return false; } }

    protected override void Awake()
    {
        base.Awake();

        LocalizationManager.Localize(m_TitleLabel, LocID.UI_SureYouWantToQuit);

        m_YesLabels.Localize(LocID.Button_Yes);
        m_NoLabels.Localize(LocID.Button_No);
    }

    public void Quit()
    {
        Application.Quit();
    }
}
