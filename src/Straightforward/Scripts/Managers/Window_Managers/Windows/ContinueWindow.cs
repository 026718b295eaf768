/*
 * End-of-match window offering a return to game selection, character selection or the main menu, a
 * rematch, and a store-page link. Each button first checks that neither the pause menu nor the
 * reward popup is open. When online, choices go through OnlineManager; offline, they go through
 * GameManager. Leaving by backing out opens the end-game stats window, and an unattended window
 * auto-closes through ReturnToMainMenu.
 */
using JALVIBEX;
using JALVIBEX.Input;
using UnityEngine;

public class ContinueWindow : BaseNavigationWindow
{
	[Header("Continue Window")]
	[SerializeField]
	private GameObject m_ReturnToMainGO;
	[SerializeField]
	private GameObject m_ReturnToCSGO;
	[Header("Localization")]
	[SerializeField]
	private MultiText m_GameSelectionLabels;
	[SerializeField]
    private MultiText m_CharSelectionLabels;
	[SerializeField]
    private MultiText m_ReturnToMainLabels;
	[SerializeField]
    private MultiText m_RematchLabels;
	[Header("Localization")]
	[SerializeField]
	private GameObject m_DemoOnlyButton;
    [SerializeField]
    private GameObject m_ButtonRemoveForDemo;

    /// <summary>
    /// Seconds before AutoClose fires.
    /// </summary>
    protected override float AutoCloseTime { get { return 20.0f; } }
    /// <summary>
    /// True only when both the pause menu and the reward popup are absent, so an overlay blocks
    /// every button here.
    /// </summary>
    private bool CanPressButton { get { return Singleton<WindowManager>.Instance.GetWindow(WindowID.PauseMenuWindow) == null && Singleton<WindowManager>.Instance.GetWindow(WindowID.RewardUnlockedPopup) == null; } }

    protected override void Awake()
    {
        base.Awake();

        m_GameSelectionLabels.Localize(LocID.Button_ReturnToGameSelection);
        m_CharSelectionLabels.Localize(LocID.Button_ReturnToCharacterSelection);
        m_ReturnToMainLabels.Localize(LocID.Button_ReturnToMainMenu);
        m_RematchLabels.Localize(LocID.Button_Rematch);

		m_DemoOnlyButton.SetActive(false);
        m_ButtonRemoveForDemo.SetActive(true);

        // While online, the main-menu and character-selection return buttons are hidden.
        if (OnlineManager.IsConnected)
        {
            m_ReturnToMainGO.SetActive(false);
            m_ReturnToCSGO.SetActive(false);
        }
    }

    protected override void OnFadeOutDone()
    {
        // The stats window opens only when backing out and not during another transition.
        if (IsBacking && !m_IsInTransition)
        {
            Singleton<WindowManager>.Instance.AddWindow(WindowID.EndGameStatsWindow);
        }

        base.OnFadeOutDone();
    }

    protected override void AutoClose()
    {
        // While connected, ReturnToMainMenu does nothing, so auto-close has no effect online.
        ReturnToMainMenu();
    }

	public void ReturnToGameSelection()
    {
        if (!CanPressButton) return;

        if (OnlineManager.IsConnected)
        {
            // ReturnToLobby takes false here for game selection and true in
            // ReturnToCharacterSelection for character selection.
            OnlineManager.ReturnToLobby(false);
            return;
        }

        Singleton<GameManager>.Instance.EndGameReturn(false, GameManager.GameState.GameSelection, true);
	}

	public void ReturnToCharacterSelection()
    {
        if (!CanPressButton) return;

        if (OnlineManager.IsConnected)
        {
            OnlineManager.ReturnToLobby(true);
            return;
        }

        Singleton<GameManager>.Instance.EndGameReturn(false, GameManager.GameState.CharacterSelection, true);
	}

	public void ReturnToMainMenu()
    {
        if (!CanPressButton) return;

        if (!OnlineManager.IsConnected)
            Singleton<GameManager>.Instance.EndGameReturn(false, GameManager.GameState.MainMenu, true);
	}

    public void Wishlist()
    {
        if (!CanPressButton) return;

        // The analytics label is either "ContinuePopup" or "ContinuePopup_Online".
        string text = "ContinuePopup";
        if (OnlineManager.IsConnected)
        {
            text += "_Online";
        }

        AnalyticsHandler.SendData(AT.AnalyticsEvent.Wishlist, text);

        SteamManager.GoToProductPage();
    }

    public void Rematch()
    {
        if (!CanPressButton) return;

        if (OnlineManager.IsConnected)
        {
            OnlineManager.Rematch();
            return;
        }

        Singleton<GameManager>.Instance.Rematch();
    }
}
