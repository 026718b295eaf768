/*
 * Drives the main menu, a three-page navigation window: the main choices, a local-game or extras
 * sub-page, and an achievements sub-page below extras. Button handlers record a main selection and
 * a sub-selection, then either set animator flags and move a page forward or close the window. The
 * fade-out that follows opens the chosen window or starts a game. The current page and last
 * selection are static, so they survive into the next instance, and Start uses them to jump
 * straight back to the sub-page the player left from. Backing out of page 0 resets that static
 * state and returns to the title screen.
 */
using JALVIBEX.Input;
using System;
using UnityEngine;
using UnityEngine.UI;

public class MainMenuWindow : BaseNavigationWindow
{
	private enum Page
	{
		MainSelection,
		SubSelection,
		AchievementsSub
	}

	private const string LOCAL_GAME_STATE = "PNL_Buttons_MainMenu_IdleLocalGame";
	private const string EXTRAS_STATE = "PNL_Buttons_MainMenu_IdleExtras";
	private const string ACHIEVEMENTS_STATE = "PNL_Buttons_MainMenu_IdleAchievements";

	/// <summary>
	/// Hashed once per instance so the animator bool parameters can be set without string lookups
	/// each time a page opens or closes.
	/// </summary>
	private readonly int LOCAL_GAME_HASH = Animator.StringToHash("LocalGame");
	private readonly int EXTRAS_HASH = Animator.StringToHash("Extras");
	private readonly int ACHIEVEMENTS_HASH = Animator.StringToHash("Achievements");

	[Header("Main Menu Window")]
	[SerializeField] private Animator			m_PagesAnimator = null;
	[SerializeField] private GameObject			m_LocalPageFirstSelected = null;
	[SerializeField] private GameObject			m_ExtrasFirstSelected = null;
	[SerializeField] private GameObject			m_AchievementsFirstSelected = null;

	[Header("Demo")]

	[SerializeField] private Button				m_WishlistButton = null;

	[SerializeField] private GameObject			m_DemoExtrasFirstSelected = null;

	[SerializeField] private Button				m_QuickGameButton = null;
	[SerializeField] private Button				m_ShopButton = null;
	[SerializeField] private Button				m_OnlineButton = null;
	[SerializeField] private Button				m_AchievementsButton = null;
	[SerializeField] private Button				m_UnlockedContentButton = null;

	[Header("Localization - Main Page")]
	[SerializeField] private MultiText			m_LocalGameLabels = null;
	[SerializeField] private MultiText			m_OnlineGameLabels = null;
	[SerializeField] private MultiText			m_ExtrasLabels = null;

	[Header("Localization - Local Game")]
	[SerializeField] private TMPro.TextMeshProUGUI		m_LocalGameTitleLabel = null;
	[SerializeField] private MultiText					m_LocalQuickGameLabels = null;
	[SerializeField] private MultiText					m_LocalTournamentLabels = null;

	[Header("Localization - Extras")]
	[SerializeField] private TMPro.TextMeshProUGUI		m_ExtrasTitleLabel = null;
	[SerializeField] private MultiText			m_AchievementsLabels = null;
	[SerializeField] private MultiText			m_OptionsGameLabels = null;
	[SerializeField] private MultiText			m_HowToPlayLabels = null;
	[SerializeField] private MultiText			m_CreditsLabels = null;

	[Header("Localization - Achievements")]
	[SerializeField] private MultiText			m_AchievementsSubLabels = null;
	[SerializeField] private TMPro.TextMeshProUGUI m_AchievementsSubTitleLabel = null;
	[SerializeField] private MultiText			m_ShopLabels = null;
	[SerializeField] private MultiText			m_ContentLabels = null;

	[Header("Images Background")]
	[SerializeField] private Image				m_ImageBG = null;
	[SerializeField] private Sprite[]			m_SpritesBG = null;

	[Header("Nintendo")]
	[SerializeField] private GameObject			m_eShop = null;

	[Header("NAP")]
	[SerializeField] private Image				m_NAPLogoIMG = null;
	[SerializeField] private Sprite				m_NAPLogo = null;

	/// <summary>
	/// Exposes the static page index, which stays valid after this window is destroyed.
	/// </summary>
	public static int			MainMenuPage { get { return m_MainMenuPage; } }

	protected override bool		NavigateWithMainOnly { get { return false; } }
	protected override bool		NavigateWithMasterOnly { get { return false; } }

	/// <summary>
	/// Counts the Page enum entries, giving three pages.
	/// </summary>
	protected override int		NbOfPages { get { return Enum.GetNames(typeof(Page)).Length; } }

	private static int			m_MainMenuPage = 0;
	/// <summary>
	/// Holds -1 when nothing is to be restored. Start reopens page 1 for 0 (local) or any other
	/// value except 1, and page 2 for 4. Extras and AchievementsSubMenu write it from the
	/// main-selection enum.
	/// </summary>
	private static int			m_MainMenuLastSelection = -1;

	/// <summary>
	/// Static so the next menu instance avoids repeating the previous background.
	/// </summary>
	private static int			m_PreviousBGIndex = -1;

	/// <summary>
	/// Set by handlers that close the window, so OnAccept plays the forward sound instead of the
	/// base accept sound.
	/// </summary>
	private bool				m_PlayForwardSound = false;

	private GameManager.MainSelection m_MainSelection;
	private GameManager.SubSelection m_SubSelection;

	private GameObject			ExtrasFirstSelected { get { return m_ExtrasFirstSelected; } }

	protected override void Start()
	{
		base.Start();

		// The wishlist button is always hidden here.
		m_WishlistButton.gameObject.SetActive(false);

		// Restores a sub-page only when a previous visit left a selection worth returning to; -1
		// and 1 leave the menu on its main page.
		if ( (m_MainMenuLastSelection != -1) && (m_MainMenuLastSelection != 1) )
		{
			bool isLocalGame = (m_MainMenuLastSelection == 0);

			// The main page's first selection is stored against page 0 and the field is cleared
			// before the sub-page's own selection is set.
			SetGOAtPage( 0, m_FirstSelected );
			m_FirstSelected = null;

			if ( m_MainMenuLastSelection == 4 )
			{
				m_CurrentPage = 2;
				m_MainMenuPage = m_CurrentPage;

				m_MainSelection = GameManager.MainSelection.Achievements;

				// Both flags are needed because the achievements page sits beneath extras;
				// DecrementPage relies on the extras flag to step back to it.
				m_PagesAnimator.SetBool( EXTRAS_HASH, true );
				m_PagesAnimator.SetBool( ACHIEVEMENTS_HASH, true );
				// A zero-length crossfade snaps the animator straight to the idle state of the
				// restored page without playing the transition.
				m_PagesAnimator.CrossFade( ACHIEVEMENTS_STATE, 0.0f, 0, 0.0f );
				
				SetSelectedGameObject( m_AchievementsFirstSelected, DELAY_SWITCH_ANIM );
			}
			else
			{
				m_CurrentPage = 1;
				m_MainMenuPage = m_CurrentPage;

				m_MainSelection = (isLocalGame ? GameManager.MainSelection.Local : GameManager.MainSelection.Extras);

				m_PagesAnimator.SetBool( isLocalGame ? LOCAL_GAME_HASH : EXTRAS_HASH, true );
				m_PagesAnimator.CrossFade( isLocalGame ? LOCAL_GAME_STATE : EXTRAS_STATE, 0.0f, 0, 0.0f );

				SetSelectedGameObject( isLocalGame ? m_LocalPageFirstSelected : ExtrasFirstSelected, DELAY_SWITCH_ANIM );
			}

			InitButtonsState( DELAY_SWITCH_ANIM );
		}

		m_LocalGameLabels.Localize( LocID.Button_LocalGame );
		m_OnlineGameLabels.Localize( LocID.Button_OnlineGame );
		m_ExtrasLabels.Localize( LocID.Button_Extras );

		LocalizationManager.Localize( m_ExtrasTitleLabel, LocID.Button_Extras );
		LocalizationManager.Localize( m_LocalGameTitleLabel, LocID.Button_LocalGame );

		m_LocalQuickGameLabels.Localize( LocID.Button_QuickGame );
		m_LocalTournamentLabels.Localize( LocID.Button_Tournament );

		m_AchievementsLabels.Localize( LocID.Button_Progression );

		m_OptionsGameLabels.Localize( LocID.Button_Options );
		m_HowToPlayLabels.Localize( LocID.Button_HowToPlay );
		m_CreditsLabels.Localize( LocID.Button_Credits );

		LocalizationManager.Localize( m_AchievementsSubTitleLabel, LocID.Button_Progression );
		m_AchievementsSubLabels.Localize( LocID.Button_Achievements );
		m_ShopLabels.Localize( LocID.Button_Shop );
		m_ContentLabels.Localize( LocID.Button_UnlockedContent );

		// Random the BG image and SKIP the last one played
		int newIndex = UnityEngine.Random.Range( 0, m_SpritesBG.Length ); // UnityEngine.Random == inclusive min, exclusive max
		if ( newIndex == m_PreviousBGIndex )
		{
			newIndex = ( m_PreviousBGIndex == 0 ? newIndex + 1 : newIndex - 1 );
		}
		m_ImageBG.sprite = m_SpritesBG[ newIndex ];
		m_PreviousBGIndex = newIndex;
	}

	protected override void Update()
	{
		// Menu navigation is suppressed while the title screen window is open.
		if ( Singleton<WindowManager>.Instance.GetWindow(WindowID.TitleScreen) == null )
		{
			base.Update();
		}

		int controlID;
		// Any press while the window is active and settled refreshes the legend for the controller
		// that pressed, so its prompts match that device.
		if ( m_IsActiveWindow && !m_IsInTransition && InputHelper.AnyButtonDown( out controlID, true ) )
		{
			this.GetComponentInChildren<UILegend>().Setup( controlID );
		}
	}

	public void PlayLocal()
	{
		m_PagesAnimator.SetBool( LOCAL_GAME_HASH, true );
		m_MainSelection = GameManager.MainSelection.Local;

		// Registers the local page's first selection for page 1 before IncrementPage moves there.
		SetGOAtPage( 1, m_LocalPageFirstSelected );

		IncrementPage();
	}

	public void PlayOnline()
	{
		m_PlayForwardSound = true;
		m_MainSelection = GameManager.MainSelection.Online;

		Close();
	}

	public void Options()
	{
		m_PlayForwardSound = true;
		m_MainSelection = GameManager.MainSelection.Options;
		// Options is not restored on return, so the static selection is cleared.
		m_MainMenuLastSelection = -1;
		
		Close();
	}

	public void Extras()
	{
		m_PagesAnimator.SetBool( EXTRAS_HASH, true );
		m_MainSelection = GameManager.MainSelection.Extras;

		// Recorded so Start can reopen the extras page when the menu is rebuilt.
		m_MainMenuLastSelection = (int)m_MainSelection;
		SetGOAtPage( 1, ExtrasFirstSelected );

		IncrementPage();
	}

	public void Wishlist()
	{
		AnalyticsHandler.SendData( AT.AnalyticsEvent.Wishlist, "MainMenu" );
		SteamManager.GoToProductPage();
	}

	public void QuickGame()
	{
		m_PlayForwardSound = true;
		// The sub-selection only matters once the fade-out finishes; closing starts that fade.
		m_SubSelection = GameManager.SubSelection.QuickGame;

		Close();
	}

	public void Tournament()
	{
		m_PlayForwardSound = true;
		m_SubSelection = GameManager.SubSelection.Tournament;

		Close();
	}

	public void HowToPlay()
	{
		m_PlayForwardSound = true;
		m_SubSelection = GameManager.SubSelection.HowToPlay;

		Close();
	}

	public void Credits()
	{
		m_PlayForwardSound = true;
		m_SubSelection = GameManager.SubSelection.Credits;

		Close();
	}

	public void AchievementsSubMenu()
	{
		m_PagesAnimator.SetBool( ACHIEVEMENTS_HASH, true );
		m_MainSelection = GameManager.MainSelection.Achievements;

		m_MainMenuLastSelection = (int)m_MainSelection;
		SetGOAtPage( 2, m_AchievementsFirstSelected );

		IncrementPage();
	}

	public void Achievements()
	{
		m_PlayForwardSound = true;
		m_SubSelection = GameManager.SubSelection.Achievements;

		Close();
	}

	public void Shop()
	{
		m_PlayForwardSound = true;
		m_SubSelection = GameManager.SubSelection.Shop;

		Close();
	}

	public void Content()
	{
		m_PlayForwardSound = true;
		m_SubSelection = GameManager.SubSelection.Content;

		Close();
	}

	protected override void AutoClose()
	{
		// Acts like a back press from controller 0: it steps back one page, or leaves the menu
		// when already on page 0.
		OnBackButtonPressed( 0 );
	}

	public override void Setup( int i_ControllerID )
	{
		base.Setup( i_ControllerID );

		this.GetComponentInChildren<UILegend>().Setup( i_ControllerID );
	}

	protected override void OnAxisDown( InputDirection i_Direction, int i_ControllerID )
	{
		if ( Singleton<WindowManager>.Instance.GetWindow(WindowID.TitleScreen) == null )
		{
			base.OnAxisDown( i_Direction, i_ControllerID );
		}
	}

	protected override void OnBackButtonPressed( int i_ControllerID, bool i_PlaySound = true )
	{
		// Sub-pages go back one level; only page 0 falls through to the base back behaviour, which
		// leads to IsBacking in OnFadeOutDone.
		if ( m_CurrentPage != 0 )
		{
			DecrementPage();
		}
		else
		{
			// Play BACK sound
			base.OnBackButtonPressed( i_ControllerID );
		}
	}

	protected override void OnFadeOutDone()
	{
		// Leaving by back clears the static page memory so the next menu opens on its main page.
		if ( IsBacking )
		{
			ResetPage();
			Singleton<GameManager>.Instance.SetTitleScreen();
		}
		else
		{
			switch ( m_MainSelection )
			{
				// Local and online both hand off to GameManager together with the sub-selection.
				case GameManager.MainSelection.Local:
				case GameManager.MainSelection.Online:
					StartGame();
					break;

				case GameManager.MainSelection.Options:
					// Each branch adds the target window and then sets it up with the controller
					// that last accepted, so input ownership carries over.
					Singleton<WindowManager>.Instance.AddWindow( WindowID.OptionsWindow, -1, true );
					( (OptionsWindow)Singleton<WindowManager>.Instance.GetWindow(WindowID.OptionsWindow) ).Setup( m_LastAcceptControllerID );
					break;

				case GameManager.MainSelection.Extras:
					// A sub-selection with no case here opens nothing.
					switch ( m_SubSelection )
					{
						case GameManager.SubSelection.Shop:
							Singleton<WindowManager>.Instance.AddWindow( WindowID.AchievementsRewardsShopWindow, -1, true );
							( (ShopWindow)Singleton<WindowManager>.Instance.GetWindow(WindowID.AchievementsRewardsShopWindow) ).Setup( m_LastAcceptControllerID );
							break;

						case GameManager.SubSelection.HowToPlay:
							Singleton<WindowManager>.Instance.AddWindow( WindowID.HowToPlayWindow, -1, true );
							( (HowToPlayWindow)Singleton<WindowManager>.Instance.GetWindow(WindowID.HowToPlayWindow) ).Setup( m_LastAcceptControllerID );
							break;

						case GameManager.SubSelection.Credits:
							WindowID id = WindowID.CreditsWindow;
							Singleton<WindowManager>.Instance.AddWindow( id, -1, true );
							( (CreditsWindow)Singleton<WindowManager>.Instance.GetWindow(id) ).Setup( m_LastAcceptControllerID );
							break;
					}
					break;

				case GameManager.MainSelection.Achievements:
					switch ( m_SubSelection )
					{
						case GameManager.SubSelection.Achievements:
							Singleton<WindowManager>.Instance.AddWindow( WindowID.AchievementsWindow, -1, true );
							( (AchievementsWindow)Singleton<WindowManager>.Instance.GetWindow(WindowID.AchievementsWindow) ).Setup( m_LastAcceptControllerID );
							break;

						// The shop is reachable from both extras and achievements and opens the
						// same window either way.
						case GameManager.SubSelection.Shop:
							Singleton<WindowManager>.Instance.AddWindow( WindowID.AchievementsRewardsShopWindow, -1, true );
							( (ShopWindow)Singleton<WindowManager>.Instance.GetWindow(WindowID.AchievementsRewardsShopWindow) ).Setup( m_LastAcceptControllerID );
							break;

						case GameManager.SubSelection.Content:
							Singleton<WindowManager>.Instance.AddWindow( WindowID.AchievementsUnlockedContentWindow, -1, true );
							( (UnlockedContentWindow)Singleton<WindowManager>.Instance.GetWindow(WindowID.AchievementsUnlockedContentWindow) ).Setup( m_LastAcceptControllerID );
							break;
					}
					break;
			}
		}

		// Runs last so the base fade-out handling follows the window added above.
		base.OnFadeOutDone();
	}

	protected override void OnAccept( int i_ControllerID, string i_ActionName, bool i_PlaySound = true )
	{
		// Passing the inverted flag stops the base accept sound whenever the forward sound will
		// play, so only one of them is heard.
		base.OnAccept( i_ControllerID, i_ActionName, !m_PlayForwardSound );

		if ( m_PlayForwardSound )
		{
			WwiseManager.Play( SoundID.ui_menu_navigation_forward );
		}
	}

	private void StartGame()
	{
		// Stored before starting the game so the menu instance built on return can reopen the
		// matching page.
		m_MainMenuLastSelection = (int)m_MainSelection;
		Singleton<GameManager>.Instance.OnMainMenuStartButton( m_LastAcceptControllerID, m_MainSelection, m_SubSelection );
	}

	public static void ResetPage()
	{
		// Called on the back path and usable from outside, because this state is static and
		// outlives any single window.
		m_MainMenuPage = -1;
		m_MainMenuLastSelection = -1;
	}

	protected override void DecrementPage()
	{
		// From page 1 all flags clear, so the animator returns to the main page.
		if ( m_CurrentPage == 1 )
		{
			m_PagesAnimator.SetBool( LOCAL_GAME_HASH, false );
			m_PagesAnimator.SetBool( EXTRAS_HASH, false );
			m_PagesAnimator.SetBool( ACHIEVEMENTS_HASH, false );
		}
		else if ( m_CurrentPage == 2 )
		{
			// From page 2 only the extras flag stays set, so the animator lands on the extras
			// page. The selection is rewritten to Extras so fade-out dispatch and restoration
			// match that page.
			m_PagesAnimator.SetBool( LOCAL_GAME_HASH, false );
			m_PagesAnimator.SetBool( EXTRAS_HASH, true );
			m_PagesAnimator.SetBool( ACHIEVEMENTS_HASH, false );

			m_MainSelection = GameManager.MainSelection.Extras;
			m_MainMenuLastSelection = (int)m_MainSelection;
		}

		base.DecrementPage();

		// Mirrors the page after the base class changes it. Landing on page 1 here can only come
		// from the achievements page, so focus goes to the extras page's first button.
		m_MainMenuPage = m_CurrentPage;
		if ( m_CurrentPage == 1 )
		{
			// The delay is slightly shorter than the 0.25 s button refresh below, so focus moves
			// while the page animation settles.
			SetSelectedGameObject( ExtrasFirstSelected, 0.2275f );
		}

		InitButtonsState( 0.25f );
	}

	protected override void IncrementPage()
	{
		base.IncrementPage();

		// Focus is only forced on the achievements page; the local and extras pages are registered
		// through SetGOAtPage before this call.
		m_MainMenuPage = m_CurrentPage;
		if ( m_MainMenuPage == (int)Page.AchievementsSub )
		{
			SetSelectedGameObject( m_AchievementsFirstSelected, 0.2275f );
		}

		InitButtonsState( 0.25f );
	}
}
