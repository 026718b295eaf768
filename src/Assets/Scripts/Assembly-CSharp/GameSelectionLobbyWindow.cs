/*
 * Runs a three-page lobby menu (game select, settings, advanced settings) where a game mode and
 * match rules are chosen; each change is written to the settings managers and, for the host, also
 * published as a room property. The page position is kept in a static field shared by all
 * instances. Page moves are requested through OnlineManager.SetTournamentPage and applied locally
 * when UpdatePage finds that the shared page differs from this window's own page. Left and right
 * input goes from Select to ChangeOptionValue, which edits a value and then rebuilds every row's
 * text through UpdateLabels. Mode changes also swap the preview video, and OnVideoPrepared gates
 * further mode changes. Setup must run before use, because its Init resets the page, the focus and
 * every label.
 */
using System;
using System.Collections.Generic;
using JALVIBEX;
using JALVIBEX.Attributes;
using JALVIBEX.Input;
using TMPro;
using UnityEngine;
using UnityEngine.Video;
using UnityEngine.UI;

public class GameSelectionLobbyWindow : BaseNavigationWindow
{
	/// <summary>
	/// Returns the second settings control instead of the first when points rules are locked for
	/// the current game mode; Init disables the rules button under the same check.
	/// </summary>
	private GameObject SettingsFirstSelected
	{
		get
		{
			if (!UnlockableManager.IsPointsUnlocked(GameModeManager.CurrentGameMode))
			{
				return this.m_SettingsSecondSelected;
			}
			return this.m_SettingsFirstSelected;
		}
	}

	/// <summary>
	/// A Random rules choice left over from before is replaced with Time rules at 120 seconds,
	/// shown as 2:00, and the Time row is retitled to match. The video callback is hooked once
	/// here, so every prepareCompleted event reaches OnVideoPrepared.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		if (SettingsManager.DisplayedGameType == SettingsManager.GameRules.Random)
		{
			SettingsManager.SetGameRules(SettingsManager.GameRules.Time);
			SettingsManager.SetGameTime(120f);
			this.m_OptionInfos[(int)GameSelectionLobbyWindow.Option.Time].m_TitleLabels.Localize(LocID.Setting_Time, Array.Empty<string>());
		}
		this.m_GameVideoPlayer.prepareCompleted += new VideoPlayer.EventHandler(this.OnVideoPrepared);
	}

	/// <summary>
	/// Equals the number of GSState names, three, so adding a state adds a page.
	/// </summary>
	protected override int NbOfPages
	{
		get
		{
			return Enum.GetNames(typeof(GameSelectionLobbyWindow.GSState)).Length;
		}
	}

	protected override bool ForceBackButton
	{
		get
		{
			return true;
		}
	}

	protected override void Update()
	{
		base.Update();
	}

	/// <summary>
	/// The default mode of -1 leaves m_CurrentGameMode at its previous value. The password line is
	/// shown only for a non-empty password, and Init runs last so it sees the new mode.
	/// </summary>
	public void Setup(int i_ControllerID, int i_CurrentGameMode = -1, string i_Password = "")
	{
		base.Setup(i_ControllerID);
		this.m_KeepCurrentOptions = (i_CurrentGameMode != -1);
		if (this.m_KeepCurrentOptions)
		{
			this.m_CurrentGameMode = i_CurrentGameMode;
		}
		this.m_PasswordLabel.enabled = !string.IsNullOrEmpty(i_Password);
		if (this.m_PasswordLabel.enabled)
		{
			LocalizationManager.Localize(this.m_PasswordLabel, LocID.Online_Password, new string[]
			{
				i_Password
			});
		}
		this.Init();
	}

	private void Init()
	{
		this.m_SelectedOption = 0;
		// Reopening while the shared page is not GameSelect puts all three page trackers on
		// Settings, even if the shared page was AdvancedSettings. It also snaps the animator to
		// the settings idle state with a zero-length crossfade.
		if (GameSelectionLobbyWindow.m_CurrentGSPage != (int)GameSelectionLobbyWindow.GSState.GameSelect)
		{
			this.m_FirstSelected = null;
			GameSelectionLobbyWindow.m_CurrentGSPage = (int)GameSelectionLobbyWindow.GSState.Settings;
			this.m_CurrentLocalPage = (int)GameSelectionLobbyWindow.GSState.Settings;
			this.m_CurrentPage = (int)GameSelectionLobbyWindow.GSState.Settings;
			// The first focus is GameType (1) when the mode is enabled and Time (2) when it is
			// not.
			this.m_SelectedOption = (Singleton<GameModeManager>.Instance.IsGameModeEnabled(GameModeManager.CurrentGameMode) ? 1 : 2);
			this.m_GameSelectAnimator.SetBool(this.m_SettingsHash, true);
			this.m_GameSelectAnimator.CrossFade(GameSelectionLobbyWindow.SETTINGS_STATE, 0f, 0, 0f);
			if (OnlineManager.IsMaster)
			{
				base.SetSelectedGameObject(this.m_SettingsFirstSelected, 0.25f);
			}
		}
		Singleton<PlayerManager>.Instance.UpdateParticipants(true, true);
		this.m_CurrentOption = 0;
		// The mode is pushed to GameModeManager before UpdateSelectionVisuals and UpdateLabels
		// read its title, description and video.
		Singleton<GameModeManager>.Instance.SetGameMode(this.m_CurrentGameMode);
		this.m_GameRulesButton.interactable = UnlockableManager.IsPointsUnlocked((GameMode)this.m_CurrentGameMode);
		if (!this.m_GameRulesButton.interactable)
		{
			this.m_GameRulesButton.GetComponent<Animator>().SetTrigger(BaseNavigationWindow.DISABLED_HASH);
		}
		if (!OnlineManager.IsMaster)
		{
			this.m_VideoPanelAnimator.SetBool(BaseNavigationWindow.UNSELECTED_HASH, true);
		}
		this.UnselectAllButtons(OnlineManager.IsMaster ? this.m_OptionInfos[this.m_CurrentOption].m_Animator.gameObject : null);
		LocalizationManager.Localize(this.m_HostLabel, LocID.Text_YouAreTheHost, Array.Empty<string>());
		LocalizationManager.Localize(this.m_PlayersTitleLabel, LocID.UI_Players, Array.Empty<string>());
		LocalizationManager.Localize(this.m_TitleLabel, LocID.Title_SelectGame, Array.Empty<string>());
		// Retitles every row except GameSelection. The Time row's title follows the displayed
		// rules type, and LocID.COUNT is kept only when no case matches.
		for (int i = 0; i < this.m_OptionInfos.Length; i++)
		{
			GameSelectionLobbyWindow.Option option = (GameSelectionLobbyWindow.Option)i;
			if (option != GameSelectionLobbyWindow.Option.GameSelection)
			{
				LocID i_LocID = LocID.COUNT;
				switch (option)
				{
				case GameSelectionLobbyWindow.Option.GameType:
					i_LocID = LocID.Setting_GameRules;
					break;
				case GameSelectionLobbyWindow.Option.Time:
					switch (SettingsManager.DisplayedGameType)
					{
					case SettingsManager.GameRules.Time:
						i_LocID = LocID.Setting_Time;
						break;
					case SettingsManager.GameRules.Points:
						i_LocID = LocID.Setting_GameRules_Points;
						break;
					case SettingsManager.GameRules.Random:
						i_LocID = LocID.Setting_GameLength;
						break;
					}
					break;
				case GameSelectionLobbyWindow.Option.CPU:
					i_LocID = LocID.Setting_Participants;
					break;
				case GameSelectionLobbyWindow.Option.CPUDifficulty:
					i_LocID = LocID.Setting_CPUDifficulty;
					break;
				case GameSelectionLobbyWindow.Option.ChaosMode:
					i_LocID = LocID.Setting_ChaosMode;
					break;
				case GameSelectionLobbyWindow.Option.Powerups:
					i_LocID = LocID.Setting_Powerups;
					break;
				}
				this.m_OptionInfos[i].m_TitleLabels.Localize(i_LocID, Array.Empty<string>());
			}
		}
		// All advanced descriptions start hidden; UpdateOptions shows only the one for the focused
		// row.
		for (int j = 0; j < this.m_AdvSettingsInfos.Length; j++)
		{
			this.m_AdvSettingsInfos[j].m_DescriptionGO.SetActive(false);
			LocalizationManager.Localize(this.m_AdvSettingsInfos[j].m_DescriptionLabel, this.m_AdvSettingsInfos[j].m_DescriptionLoc, Array.Empty<string>());
		}
		// The visuals go first so the mode is current when the labels are built; the full host and
		// client refresh comes last.
		this.UpdateSelectionVisuals();
		this.UpdateLabels();
		this.UpdateHostClient(false);
	}

	/// <summary>
	/// Sends the shared page back to GameSelect, calling SetTournamentPage only when the page
	/// actually changes.
	/// </summary>
	public static void ResetPage()
	{
		if (GameSelectionLobbyWindow.m_CurrentGSPage != (int)GameSelectionLobbyWindow.GSState.GameSelect)
		{
			OnlineManager.SetTournamentPage((int)GameSelectionLobbyWindow.GSState.GameSelect);
			GameSelectionLobbyWindow.m_CurrentGSPage = (int)GameSelectionLobbyWindow.GSState.GameSelect;
		}
	}

	public static int GetPage()
	{
		return GameSelectionLobbyWindow.m_CurrentGSPage;
	}

	/// <summary>
	/// Requests the page change only when it differs from the current one; there is no range check,
	/// so the caller must pass a GSState value.
	/// </summary>
	public static void SetPage(int i_Page)
	{
		if (GameSelectionLobbyWindow.m_CurrentGSPage != i_Page)
		{
			OnlineManager.SetTournamentPage(i_Page);
			GameSelectionLobbyWindow.m_CurrentGSPage = i_Page;
		}
	}

	/// <summary>
	/// Clearing m_LastOption makes the next UpdateOptions replay the selected animation even for
	/// the same row.
	/// </summary>
	public override void SetFirstSelected()
	{
		this.m_LastOption = -1;
		base.SetFirstSelected();
	}

	/// <summary>
	/// Left and right change the focused row's value only while the window is active, an option is
	/// set (not -1) and no page transition is running. The base call still runs in every case.
	/// </summary>
	protected override void Select(int i_ControllerID, InputDirection i_Direction)
	{
		if (this.m_IsActiveWindow && this.m_SelectedOption != -1 && !base.IsInPageTransition)
		{
			if (i_Direction == InputDirection.Left)
			{
				this.ChangeOptionValue((GameSelectionLobbyWindow.Option)this.m_CurrentOption, false);
			}
			else if (i_Direction == InputDirection.Right)
			{
				this.ChangeOptionValue((GameSelectionLobbyWindow.Option)this.m_CurrentOption, true);
			}
		}
		base.Select(i_ControllerID, i_Direction);
	}

	/// <summary>
	/// Runs on each focus change. It unselects the previous row, selects the current one and
	/// toggles the advanced description. Rows 5 and up map to description index (row − 5), so
	/// Powerups (6) shows description 1. The early return keeps the selected trigger from firing
	/// twice.
	/// </summary>
	private void UpdateOptions()
	{
		if (this.m_LastOption == this.m_CurrentOption)
		{
			return;
		}
		if (this.m_LastOption != -1)
		{
			this.m_OptionInfos[this.m_LastOption].m_Animator.SetTrigger(BaseNavigationWindow.UNSELECTED_HASH);
			if (this.m_LastOption >= (int)GameSelectionLobbyWindow.AdvSettings.ChaosMode)
			{
				int i = this.m_LastOption - (int)GameSelectionLobbyWindow.AdvSettings.ChaosMode;
				if (i >= 0)
				{
					this.m_AdvSettingsInfos[i].m_DescriptionGO.SetActive(false);
				}
			}
		}
		this.m_OptionInfos[this.m_CurrentOption].m_Animator.SetTrigger(BaseNavigationWindow.SELECTED_HASH);
		if (this.m_CurrentOption >= (int)GameSelectionLobbyWindow.AdvSettings.ChaosMode)
		{
			int i = this.m_CurrentOption - (int)GameSelectionLobbyWindow.AdvSettings.ChaosMode;
			if (i >= 0)
			{
				this.m_AdvSettingsInfos[i].m_DescriptionGO.SetActive(true);
			}
		}
		this.m_LastOption = this.m_CurrentOption;
	}

	/// <summary>
	/// Each case edits the setting in its manager and, for the host, publishes the new value under
	/// its room property key. updateSound is cleared only when a mode change is refused.
	/// </summary>
	private void ChangeOptionValue(GameSelectionLobbyWindow.Option i_Option, bool i_Increase)
	{
		bool updateSound = true;
		switch (i_Option)
		{
		case GameSelectionLobbyWindow.Option.GameSelection:
			// Mode changes wait until the current clip is prepared and the first preparation has
			// passed. Clearing m_IsVideoPrepared below ignores further presses until
			// OnVideoPrepared runs again.
			if (this.m_IsVideoPrepared && !this.m_IsFirstVideo)
			{
				if (i_Increase)
				{
					this.IncreaseGameMode(true);
					// Steps past disabled modes in the same direction; for example, going up from
					// 2 with mode 3 disabled lands on 4. The loop needs at least one enabled mode
					// to end.
					while (!Singleton<GameModeManager>.Instance.IsGameModeEnabled((GameMode)this.m_CurrentGameMode))
					{
						this.IncreaseGameMode(true);
					}
				}
				else
				{
					this.IncreaseGameMode(false);
					while (!Singleton<GameModeManager>.Instance.IsGameModeEnabled((GameMode)this.m_CurrentGameMode))
					{
						this.IncreaseGameMode(false);
					}
				}
				this.m_IsVideoPrepared = false;
				Singleton<GameModeManager>.Instance.SetGameMode(this.m_CurrentGameMode);
				if (OnlineManager.IsMaster)
				{
					OnlineManager.SetRoomProperty("gm", (byte)this.m_CurrentGameMode);
				}
				this.UpdateSelectionVisuals();
			}
			else
			{
				updateSound = false;
			}
			break;
		case GameSelectionLobbyWindow.Option.GameType:
			// Cycling the rules type resets that type's value to its start (Time becomes 120 s)
			// and retitles the Time row. The rules type is published after the value.
			SettingsManager.UpdateGameRules(i_Increase, false);
			switch (SettingsManager.DisplayedGameType)
			{
			case SettingsManager.GameRules.Time:
				SettingsManager.SetGameTime(120f);
				this.m_OptionInfos[(int)GameSelectionLobbyWindow.Option.Time].m_TitleLabels.Localize(LocID.Setting_Time, Array.Empty<string>());
				if (OnlineManager.IsMaster)
				{
					OnlineManager.SetRoomProperty("t", SettingsManager.GameTimeOption);
				}
				break;
			case SettingsManager.GameRules.Points:
				SettingsManager.SetInitialFirstTo();
				this.m_OptionInfos[(int)GameSelectionLobbyWindow.Option.Time].m_TitleLabels.Localize(LocID.Setting_GameRules_Points, Array.Empty<string>());
				if (OnlineManager.IsMaster)
				{
					OnlineManager.SetRoomProperty("stk", (byte)SettingsManager.TargetStock);
				}
				break;
			case SettingsManager.GameRules.Random:
				SettingsManager.SetInitialLength();
				this.m_OptionInfos[(int)GameSelectionLobbyWindow.Option.Time].m_TitleLabels.Localize(LocID.Setting_GameLength, Array.Empty<string>());
				if (OnlineManager.IsMaster)
				{
					OnlineManager.SetRoomProperty("gl", (byte)SettingsManager.GetGameLength);
				}
				break;
			}
			if (OnlineManager.IsMaster)
			{
				OnlineManager.SetRoomProperty("gr", (byte)SettingsManager.DisplayedGameType);
			}
			break;
		case GameSelectionLobbyWindow.Option.Time:
		{
			// Edits the value that belongs to the current rules type. Time moves in 30-second
			// steps, so 120 becomes 150 and is shown as 2:30; Points changes the stock or first-to
			// count; Random changes the game length.
			SettingsManager.GameRules displayedGameType = SettingsManager.DisplayedGameType;
			if (displayedGameType != SettingsManager.GameRules.Time)
			{
				if (displayedGameType != SettingsManager.GameRules.Points)
				{
					if (displayedGameType == SettingsManager.GameRules.Random)
					{
						SettingsManager.IncrementGameLength(i_Increase);
						if (OnlineManager.IsMaster)
						{
							OnlineManager.SetRoomProperty("gl", (byte)SettingsManager.GetGameLength);
						}
					}
				}
				else
				{
					SettingsManager.IncrementStockOrFirstTo(i_Increase);
					if (OnlineManager.IsMaster)
					{
						OnlineManager.SetRoomProperty("stk", (byte)SettingsManager.TargetStock);
					}
				}
			}
			else
			{
				float gameTime = SettingsManager.GameTimeOption;
				gameTime = (i_Increase ? (gameTime + 30f) : (gameTime - 30f));
				SettingsManager.SetGameTime(gameTime);
				if (OnlineManager.IsMaster)
				{
					OnlineManager.SetRoomProperty("t", gameTime);
				}
			}
			break;
		}
		case GameSelectionLobbyWindow.Option.CPU:
			Singleton<PlayerManager>.Instance.UpdateParticipants(i_Increase, false);
			if (OnlineManager.IsMaster)
			{
				OnlineManager.SetRoomProperty("p", PlayerManager.Participants);
			}
			break;
		case GameSelectionLobbyWindow.Option.CPUDifficulty:
			if (i_Increase)
			{
				Singleton<DifficultyManager>.Instance.IncreaseDifficulty(true);
			}
			else
			{
				Singleton<DifficultyManager>.Instance.DecreaseDifficulty(true);
			}
			if (OnlineManager.IsMaster)
			{
				OnlineManager.SetRoomProperty("pd", (byte)Singleton<DifficultyManager>.Instance.GetCurrentDifficulty());
			}
			break;
		case GameSelectionLobbyWindow.Option.ChaosMode:
			SettingsManager.UpdateChaosMode(i_Increase);
			if (OnlineManager.IsMaster)
			{
				OnlineManager.SetRoomProperty("cm", (byte)SettingsManager.GetChaosType);
			}
			break;
		case GameSelectionLobbyWindow.Option.Powerups:
			SettingsManager.UpdatePowerups(i_Increase);
			if (OnlineManager.IsMaster)
			{
				OnlineManager.SetRoomProperty("pu", SettingsManager.PowerupsEnabled);
			}
			break;
		}
		// Plays a settings-page sound on Settings and a generic one on other pages, fires the
		// row's left or right animation, and rebuilds every row's text.
		if (updateSound)
		{
			WwiseManager.Play((GameSelectionLobbyWindow.m_CurrentGSPage == (int)GameSelectionLobbyWindow.GSState.Settings) ? SoundID.ui_menu_settings_value_change : SoundID.ui_menu_value_change, null);
			this.m_OptionInfos[(int)i_Option].m_Animator.SetTrigger(i_Increase ? BaseNavigationWindow.RIGHT_HASH : BaseNavigationWindow.LEFT_HASH);
			this.UpdateLabels();
		}
	}

	/// <summary>
	/// Wraps within 0 to m_NbOfGameMode − 1, and m_NbOfGameMode is the GameMode name count minus
	/// one, so the last GameMode entry is never reached. With 5 names, 3 goes up to 0 and 0 goes
	/// down to 3.
	/// </summary>
	private void IncreaseGameMode(bool i_Increase)
	{
		if (i_Increase)
		{
			this.m_CurrentGameMode++;
			if (this.m_CurrentGameMode >= this.m_NbOfGameMode)
			{
				this.m_CurrentGameMode = 0;
				return;
			}
		}
		else
		{
			this.m_CurrentGameMode--;
			if (this.m_CurrentGameMode < 0)
			{
				this.m_CurrentGameMode = this.m_NbOfGameMode - 1;
			}
		}
	}

	/// <summary>
	/// For an enabled mode, sets the description, the team or individual label and the clip. If the
	/// clip is already assigned, OnVideoPrepared is called directly to fire the loaded trigger and
	/// allow mode changes again. Otherwise m_IsVideoPrepared stays false until prepareCompleted
	/// calls it.
	/// </summary>
	private void UpdateSelectionVisuals()
	{
		if (Singleton<GameModeManager>.Instance.IsGameModeEnabled((GameMode)this.m_CurrentGameMode))
		{
			this.m_MainDescriptionLabels.Localize(Singleton<GameModeManager>.Instance.MainDescription, Array.Empty<string>());
			LocID i_LocID = Singleton<GameModeManager>.Instance.IsTeamMode ? LocID.Text_OptionGameTypeTeams : LocID.Text_OptionGameTypeIndividual;
			this.m_GameTypeLabel.Localize(i_LocID, Array.Empty<string>());
			if (this.m_GameVideoPlayer.clip == Singleton<GameModeManager>.Instance.GameplayVideoClip)
			{
				this.OnVideoPrepared(this.m_GameVideoPlayer);
				return;
			}
			this.m_GameVideoPlayer.clip = Singleton<GameModeManager>.Instance.GameplayVideoClip;
			return;
		}
		else
		{
			// For a disabled mode, clears the clip, marks the video prepared, disables and
			// re-enables the sibling sprite renderer, and shows "???" as the type.
			this.m_GameVideoPlayer.clip = null;
			this.OnVideoPrepared(this.m_GameVideoPlayer);
			SpriteRenderer componentInChildren = this.m_GameVideoPlayer.transform.parent.GetComponentInChildren<SpriteRenderer>();
			componentInChildren.enabled = false;
			componentInChildren.enabled = true;
			this.m_GameTypeLabel.LocalizeCustom("???", Array.Empty<string>());
			return;
		}
	}

	/// <summary>
	/// Rebuilds every row's value. Rows that localize their labels directly leave text empty, so
	/// SetText at the end skips them and does not overwrite the localized value.
	/// </summary>
	private void UpdateLabels()
	{
		string text = "";
		for (int i = 0; i < this.m_NbOfOptions; i++)
		{
			GameSelectionLobbyWindow.Option option = (GameSelectionLobbyWindow.Option)i;
			switch (option)
			{
			case GameSelectionLobbyWindow.Option.GameSelection:
				text = "";
				if (Singleton<GameModeManager>.Instance.IsGameModeEnabled((GameMode)this.m_CurrentGameMode))
				{
					this.m_OptionInfos[i].Localize(Singleton<GameModeManager>.Instance.Title);
				}
				else
				{
					this.m_OptionInfos[i].LocalizeCustom("???");
				}
				break;
			case GameSelectionLobbyWindow.Option.GameType:
				text = SettingsManager.DisplayedGameRulesText;
				break;
			case GameSelectionLobbyWindow.Option.Time:
			{
				SettingsManager.GameRules displayedGameType = SettingsManager.DisplayedGameType;
				switch (displayedGameType)
				{
				case SettingsManager.GameRules.Time:
					this.m_OptionInfos[(int)GameSelectionLobbyWindow.Option.Time].m_TitleLabels.Localize(LocID.Setting_Time, Array.Empty<string>());
					break;
				case SettingsManager.GameRules.Points:
					this.m_OptionInfos[(int)GameSelectionLobbyWindow.Option.Time].m_TitleLabels.Localize(LocID.Setting_GameRules_Points, Array.Empty<string>());
					break;
				case SettingsManager.GameRules.Random:
					this.m_OptionInfos[(int)GameSelectionLobbyWindow.Option.Time].m_TitleLabels.Localize(LocID.Setting_GameLength, Array.Empty<string>());
					break;
				}
				switch (displayedGameType)
				{
				case SettingsManager.GameRules.Time:
				{
					float gameTimeOption = SettingsManager.GameTimeOption;
					// Formats seconds as minutes:seconds, so 90 becomes "1:30" and 150 becomes
					// "2:30".
					text = string.Format("{0}:{1:00}", (int)(gameTimeOption / 60f), (int)(gameTimeOption % 60f));
					break;
				}
				case SettingsManager.GameRules.Points:
					text = SettingsManager.TargetStock.ToString();
					break;
				case SettingsManager.GameRules.Random:
					text = SettingsManager.DisplayedGameLengthText;
					break;
				}
				break;
			}
			case GameSelectionLobbyWindow.Option.CPU:
			{
				// The main labels show the participant count, and the alternative label shows
				// humans plus CPUs. Humans are TotalPlayers when connected and the ready count
				// otherwise. With 4 participants and 1 player, it reads "1 <singular text> + 3
				// <CPU text>".
				text = PlayerManager.Participants.ToString();
				int nbOfPlayers = 0;
				if (OnlineManager.IsConnected)
				{
					nbOfPlayers = OnlineManager.TotalPlayers;
				}
				else
				{
					nbOfPlayers = PlayerManager.GetPlayersReadyCount();
				}
				LocID i_LocID = (nbOfPlayers == 1) ? LocID.Text_JoinedSinglePlayerSingular : LocID.Text_JoinedSinglePlayerMultiple;
				string baseText = nbOfPlayers.ToString() + " " + LocalizationManager.GetString(i_LocID, Array.Empty<string>());
				int count = PlayerManager.Participants - nbOfPlayers;
				string plusText = (count == 0) ? "" : string.Concat(new object[]
				{
					" + ",
					count,
					" ",
					LocalizationManager.GetString(LocID.UI_CPU, Array.Empty<string>())
				});
				LocalizationManager.LocalizeCustom(this.m_OptionInfos[i].m_AlternativeLabel, baseText + plusText, Array.Empty<string>());
				// Toggles the difficulty button only when the CPU count crosses between zero and
				// positive. Because m_PreviousCPU starts at -1, the first call never toggles it.
				if ((this.m_PreviousCPU == 0 && count > 0) || (this.m_PreviousCPU > 0 && count == 0))
				{
					this.m_CPUDifficultyButton.interactable = (count > 0);
					this.m_CPUDifficultyButton.GetComponent<Animator>().SetTrigger(this.m_CPUDifficultyButton.interactable ? BaseNavigationWindow.UNSELECTED_HASH : BaseNavigationWindow.DISABLED_HASH);
				}
				this.m_PreviousCPU = count;
				break;
			}
			case GameSelectionLobbyWindow.Option.CPUDifficulty:
				text = "";
				// The LocID is converted to its name because OptionInfo.Localize takes a string.
				this.m_OptionInfos[i].Localize(Singleton<DifficultyManager>.Instance.GetCurrentDifficultyLocID().ToString());
				break;
			case GameSelectionLobbyWindow.Option.ChaosMode:
			{
				text = "";
				LocID i_Loc = SettingsManager.IsChaosOn ? (SettingsManager.IsChaosExtreme ? LocID.Setting_Extreme : LocID.Setting_ON) : LocID.Setting_OFF;
				this.m_OptionInfos[i].Localize(i_Loc.ToString());
				break;
			}
			case GameSelectionLobbyWindow.Option.Powerups:
			{
				text = "";
				LocID i_Loc = SettingsManager.PowerupsEnabled ? LocID.Setting_ON : LocID.Setting_OFF;
				this.m_OptionInfos[i].Localize(i_Loc.ToString());
				break;
			}
			}
			if (!string.IsNullOrEmpty(text))
			{
				this.m_OptionInfos[i].SetText(text);
			}
		}
	}

	/// <summary>
	/// Unless i_UpdateNamesOnly is set, swaps the host and client panels, dims the video panel for
	/// clients and refocuses the settings page for the host. The host name and player list are
	/// always refreshed.
	/// </summary>
	public void UpdateHostClient(bool i_UpdateNamesOnly = false)
	{
		if (!i_UpdateNamesOnly)
		{
			bool isMaster = OnlineManager.IsMaster;
			this.m_HostGO.SetActive(isMaster);
			this.m_ClientGO.SetActive(!isMaster);
			this.m_VideoPanelAnimator.SetBool(BaseNavigationWindow.UNSELECTED_HASH, !isMaster);
			if (GameSelectionLobbyWindow.m_CurrentGSPage == (int)GameSelectionLobbyWindow.GSState.Settings & isMaster)
			{
				base.SetSelectedGameObject(this.m_SettingsFirstSelected, 0.25f);
			}
		}
		LocalizationManager.Localize(this.m_ClientLabel, LocID.Text_IsTheHost, new string[]
		{
			OnlineManager.HostName
		});
		// The name list is destroyed and rebuilt from OnlineManager's names, so repeated calls
		// never add duplicate entries; the first child of each new entry is hidden.
		for (int i = 0; i < this.m_LobbyNames.Count; i++)
		{
			UnityEngine.Object.Destroy(this.m_LobbyNames[i].gameObject);
		}
		this.m_LobbyNames.Clear();
		List<string> getAllPlayerNames = OnlineManager.GetAllPlayerNames;
		for (int j = 0; j < getAllPlayerNames.Count; j++)
		{
			GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.m_LobbyNameGO);
			gameObject.transform.SetParent(this.m_LobbyNamesContainer, false);
			gameObject.transform.GetChild(0).gameObject.SetActive(false);
			TextMeshProUGUI nameLabel = gameObject.GetComponent<TextMeshProUGUI>();
			nameLabel.text = getAllPlayerNames[j];
			this.m_LobbyNames.Add(nameLabel);
		}
	}

	/// <summary>
	/// Maps the newly focused selectable to an option index through its SelectableIdentifier, so
	/// every selectable in this window needs that component.
	/// </summary>
	protected override void OnSelectableChanged(Selectable i_NextSelectable)
	{
		if (i_NextSelectable != null)
		{
			this.m_CurrentOption = i_NextSelectable.GetComponent<SelectableIdentifier>().m_ID;
			this.UpdateOptions();
		}
		base.OnSelectableChanged(i_NextSelectable);
	}

	/// <summary>
	/// Ignored during transitions, while a page response is pending, or from any controller other
	/// than the main one.
	/// </summary>
	protected override void OnAccept(int i_ControllerID, string i_ActionName, bool i_PlaySound = true)
	{
		if (this.m_IsInTransition || this.m_IsWaitingResponse || this.m_MainControllerID != i_ControllerID)
		{
			return;
		}
		if (GameSelectionLobbyWindow.m_CurrentGSPage == (int)GameSelectionLobbyWindow.GSState.GameSelect)
		{
			// Moving past game select needs an enabled mode. Input stays blocked until UpdatePage
			// clears m_IsWaitingResponse.
			if (Singleton<GameModeManager>.Instance.IsGameModeEnabled((GameMode)this.m_CurrentGameMode))
			{
				this.m_IsWaitingResponse = true;
				OnlineManager.SetTournamentPage(GameSelectionLobbyWindow.m_CurrentGSPage + 1);
			}
		}
		else if (GameSelectionLobbyWindow.m_CurrentGSPage == (int)GameSelectionLobbyWindow.GSState.AdvancedSettings)
		{
			// On the advanced page, accept returns to Settings rather than moving forward.
			this.m_IsWaitingResponse = true;
			OnlineManager.SetTournamentPage(GameSelectionLobbyWindow.m_CurrentGSPage - 1);
		}
		else if (Singleton<GameModeManager>.Instance.IsGameEnabled)
		{
			// On Settings, the control at sibling index 4 opens advanced settings and the one at
			// index 5 starts the match. Any other control returns without the base accept.
			int siblingIndex = this.CurrentSelectable.transform.GetSiblingIndex();
			if (siblingIndex != 4)
			{
				if (siblingIndex != 5)
				{
					return;
				}
				// Starting needs more than one player instance; otherwise a waiting message is
				// shown. Once the check passes, the window locks and the host sends everyone to
				// character selection.
				if (OnlineManager.PlayerInstances <= 1)
				{
					MessageWindow.Show(this.m_MainControllerID, LocalizationManager.GetString(LocID.Online_WaitingForPlayers, Array.Empty<string>()), null);
				}
				else
				{
					this.Lock(true, true, false);
					if (OnlineManager.IsInOnlineMode && OnlineManager.IsMaster)
					{
						OnlineManager.SendToCharacterSelection(true);
					}
				}
			}
			else
			{
				OnlineManager.SetTournamentPage(GameSelectionLobbyWindow.m_CurrentGSPage + 1);
			}
		}
		base.OnAccept(i_ControllerID, i_ActionName, false);
	}

	/// <summary>
	/// Going back resets the shared page to GameSelect so the next Init opens on game select; any
	/// other fade-out reports a start.
	/// </summary>
	protected override void OnFadeOutDone()
	{
		if (this.IsBacking)
		{
			GameSelectionLobbyWindow.m_CurrentGSPage = (int)GameSelectionLobbyWindow.GSState.GameSelect;
			Singleton<OnlineManager>.Instance.OnTournamentBackButton(this.m_LastBackControllerID);
		}
		else
		{
			Singleton<OnlineManager>.Instance.OnTournamentStartButton(this.m_LastAcceptControllerID);
		}
		base.OnFadeOutDone();
	}

	/// <summary>
	/// The host steps back one page and waits for the response, and leaves the window only from
	/// GameSelect. Clients leave at once. Other controllers are ignored.
	/// </summary>
	protected override void OnBackButtonPressed(int i_ControllerID, bool i_PlaySound = true)
	{
		if (this.m_IsWaitingResponse)
		{
			return;
		}
		if (OnlineManager.IsMaster)
		{
			if (this.m_MainControllerID == i_ControllerID)
			{
				if (GameSelectionLobbyWindow.m_CurrentGSPage != (int)GameSelectionLobbyWindow.GSState.GameSelect)
				{
					this.m_IsWaitingResponse = true;
					OnlineManager.SetTournamentPage(GameSelectionLobbyWindow.m_CurrentGSPage - 1);
					return;
				}
				base.OnBackButtonPressed(i_ControllerID, false);
				WwiseManager.Play(SoundID.ui_menu_navigation_back, null);
			}
		}
		else if (this.m_MainControllerID == i_ControllerID)
		{
			base.OnBackButtonPressed(i_ControllerID, false);
			WwiseManager.Play(SoundID.ui_menu_navigation_back, null);
		}
	}

	/// <summary>
	/// Last-selected focus is restored only for the host.
	/// </summary>
	protected override void SetLastSelected(bool i_Delay = true)
	{
		if (OnlineManager.IsMaster)
		{
			base.SetLastSelected(i_Delay);
		}
	}

	/// <summary>
	/// Sets the destination page's first focus before the base page change, then copies the base
	/// page into the shared page and updates the animator flags. The new focus is option 0 on game
	/// select and option 1 on Settings.
	/// </summary>
	protected override void DecrementPage()
	{
		this.m_LastOption = -1;
		bool isGoingBackToGameSelect = this.m_CurrentPage == (int)GameSelectionLobbyWindow.GSState.Settings;
		if (isGoingBackToGameSelect)
		{
			base.SetGOAtPage((int)GameSelectionLobbyWindow.GSState.GameSelect, this.m_GameSelectFirstSelected);
		}
		else
		{
			base.SetGOAtPage((int)GameSelectionLobbyWindow.GSState.Settings, this.SettingsFirstSelected);
			base.InitButtonsState(0.2f);
		}
		base.DecrementPage();
		GameSelectionLobbyWindow.m_CurrentGSPage = this.m_CurrentPage;
		if (isGoingBackToGameSelect)
		{
			this.m_SelectedOption = 0;
			this.m_GameSelectAnimator.SetBool(this.m_SettingsHash, false);
		}
		else
		{
			this.m_SelectedOption = 1;
			this.m_GameSelectAnimator.SetBool(this.m_SettingsHash, true);
			this.m_GameSelectAnimator.SetBool(this.m_AdvancedSettingsHash, false);
		}
		this.m_CurrentOption = this.m_SelectedOption;
		base.SetSelectedGameObject(this.m_LastSelectedGOPerPages[this.m_CurrentPage], 0.15f);
	}

	/// <summary>
	/// Going forward from GameSelect focuses option 1 on Settings. From Settings it focuses
	/// ChaosMode (5) on the advanced page.
	/// </summary>
	protected override void IncrementPage()
	{
		WwiseManager.Play(SoundID.ui_menu_button_confirm, null);
		this.m_LastOption = -1;
		bool isSettingsDisplayed = this.m_CurrentPage == (int)GameSelectionLobbyWindow.GSState.GameSelect;
		if (isSettingsDisplayed)
		{
			base.SetGOAtPage((int)GameSelectionLobbyWindow.GSState.Settings, this.SettingsFirstSelected);
		}
		else
		{
			base.SetGOAtPage((int)GameSelectionLobbyWindow.GSState.AdvancedSettings, this.m_AdvancedSettingsFirstSelected);
		}
		base.IncrementPage();
		GameSelectionLobbyWindow.m_CurrentGSPage = this.m_CurrentPage;
		if (isSettingsDisplayed)
		{
			this.m_SelectedOption = 1;
			this.m_GameSelectAnimator.SetBool(this.m_SettingsHash, true);
		}
		else
		{
			this.m_SelectedOption = (int)GameSelectionLobbyWindow.AdvSettings.ChaosMode;
			this.m_GameSelectAnimator.SetBool(this.m_AdvancedSettingsHash, true);
		}
		this.m_CurrentOption = this.m_SelectedOption;
		base.SetSelectedGameObject(this.m_LastSelectedGOPerPages[this.m_CurrentPage], 0.15f);
	}

	/// <summary>
	/// The first preparation only clears m_IsFirstVideo and fires no loaded trigger.
	/// ChangeOptionValue refuses mode changes until this has happened.
	/// </summary>
	private void OnVideoPrepared(VideoPlayer i_Source)
	{
		this.m_IsVideoPrepared = true;
		if (this.m_IsFirstVideo)
		{
			this.m_IsFirstVideo = false;
			return;
		}
		this.m_VideoPanelAnimator.SetTrigger(this.m_VideoLoadedHash);
	}

	/// <summary>
	/// Refreshes the visuals and labels without touching focus or pages.
	/// </summary>
	public void UpdateAll()
	{
		this.UpdateSelectionVisuals();
		this.UpdateLabels();
	}

	/// <summary>
	/// Clears the pending-response flag and moves one page toward the shared page. The local page
	/// then copies the shared page, which IncrementPage and DecrementPage have just set from
	/// m_CurrentPage.
	/// </summary>
	public void UpdatePage()
	{
		this.m_IsWaitingResponse = false;
		if (this.m_CurrentLocalPage != GameSelectionLobbyWindow.m_CurrentGSPage)
		{
			if (this.m_CurrentLocalPage < GameSelectionLobbyWindow.m_CurrentGSPage)
			{
				this.IncrementPage();
			}
			else
			{
				this.DecrementPage();
			}
			this.m_CurrentLocalPage = GameSelectionLobbyWindow.m_CurrentGSPage;
		}
	}

	[Header("Game Selection Params")]
	[SerializeField]
	private MultiText m_MainDescriptionLabels;

	[SerializeField]
	private MultiText m_GameTypeLabel;

	[SerializeField]
	private GameObject m_GameSelectFirstSelected;

	[SerializeField]
	private GameObject m_SettingsFirstSelected;

	[SerializeField]
	private GameObject m_SettingsSecondSelected;

	[SerializeField]
	private GameObject m_AdvancedSettingsFirstSelected;

	[SerializeField]
	private Animator m_GameSelectAnimator;

	[SerializeField]
	private VideoPlayer m_GameVideoPlayer;

	[SerializeField]
	private Animator m_VideoPanelAnimator;

	[SerializeField]
	private Button m_GameRulesButton;

	[SerializeField]
	private Button m_TimeButton;

	[SerializeField]
	private Button m_ParticipantsButton;

	[SerializeField]
	private Button m_CPUDifficultyButton;

	[SerializeField]
	private Button m_AdvancedSettingsButton;

	/// <summary>
	/// Indexed by Option value throughout, so entries must stay in enum order.
	/// </summary>
	[FollowEnum(typeof(GameSelectionLobbyWindow.Option), new string[]
	{

	})]
	[SerializeField]
	private GameSelectionLobbyWindow.OptionInfo[] m_OptionInfos;

	/// <summary>
	/// Indexed by option index minus 5 (see UpdateOptions).
	/// </summary>
	[FollowEnum(typeof(GameSelectionLobbyWindow.AdvSettings), new string[]
	{

	})]
	[SerializeField]
	private GameSelectionLobbyWindow.AdvSettingsInfo[] m_AdvSettingsInfos;

	[Header("Game Selection Lobby Params")]
	[SerializeField]
	private Transform m_LobbyNamesContainer;

	[SerializeField]
	private GameObject m_LobbyNameGO;

	[SerializeField]
	private GameObject m_HostGO;

	[SerializeField]
	private TextMeshProUGUI m_HostLabel;

	[SerializeField]
	private GameObject m_ClientGO;

	[SerializeField]
	private TextMeshProUGUI m_ClientLabel;

	[Header("Localization")]
	[SerializeField]
	private TextMeshProUGUI m_TitleLabel;

	[SerializeField]
	private TextMeshProUGUI m_PlayersTitleLabel;

	[SerializeField]
	private TextMeshProUGUI m_PasswordLabel;

	/// <summary>
	/// Set when a page change has been requested; blocks accept and back until UpdatePage clears
	/// it.
	/// </summary>
	private bool m_IsWaitingResponse;

	/// <summary>
	/// Seven rows, all walked by UpdateLabels.
	/// </summary>
	private readonly int m_NbOfOptions = Enum.GetNames(typeof(GameSelectionLobbyWindow.Option)).Length;

	private readonly int m_NbOfGameMode = Enum.GetNames(typeof(GameMode)).Length - 1;

	private readonly int m_SettingsHash = Animator.StringToHash("Settings");

	private readonly int m_AdvancedSettingsHash = Animator.StringToHash("AdvancedSettings");

	private readonly int m_VideoLoadedHash = Animator.StringToHash("VideoLoaded");

	/// <summary>
	/// Stays true until the first OnVideoPrepared, which blocks mode changes until then.
	/// </summary>
	private bool m_IsFirstVideo = true;

	private bool m_IsVideoPrepared;

	private bool m_KeepCurrentOptions;

	/// <summary>
	/// The page this instance shows, compared against the shared m_CurrentGSPage.
	/// </summary>
	private int m_CurrentLocalPage;

	private int m_CurrentOption;

	private int m_CurrentGameMode;

	/// <summary>
	/// -1 means no CPU count has been recorded yet.
	/// </summary>
	private int m_PreviousCPU = -1;

	/// <summary>
	/// -1 means no row is highlighted, so UpdateOptions skips the unselect step.
	/// </summary>
	private int m_LastOption = -1;

	/// <summary>
	/// -1 blocks left and right value changes in Select until Init runs.
	/// </summary>
	private int m_SelectedOption = -1;

	/// <summary>
	/// Label objects created by UpdateHostClient and destroyed on its next full rebuild.
	/// </summary>
	private List<TextMeshProUGUI> m_LobbyNames = new List<TextMeshProUGUI>();

	/// <summary>
	/// Animator state Init jumps to when reopening on the settings page.
	/// </summary>
	private const string SETTINGS_STATE = "PNL_GameSelectFlow_IdleSettings";

	/// <summary>
	/// Static, so the page survives closing the window and is shared by every instance.
	/// </summary>
	private static int m_CurrentGSPage;

	private enum GSState
	{
		GameSelect,
		Settings,
		AdvancedSettings
	}

	/// <summary>
	/// Continues Option numbering at 5 so its values match Option.ChaosMode and Option.Powerups.
	/// </summary>
	private enum AdvSettings
	{
		ChaosMode = 5,
		Powerups
	}

	private enum Option
	{
		GameSelection,
		GameType,
		Time,
		CPU,
		CPUDifficulty,
		ChaosMode,
		Powerups
	}

	/// <summary>
	/// One settings row; Localize, LocalizeCustom and SetText write the same value to every label
	/// in m_Labels.
	/// </summary>
	[Serializable]
	private class OptionInfo
	{
		public void Localize(string i_LocID)
		{
			for (int i = 0; i < this.m_Labels.Length; i++)
			{
				LocalizationManager.Localize(this.m_Labels[i], i_LocID, Array.Empty<string>());
			}
		}

		public void LocalizeCustom(string i_Loc)
		{
			for (int i = 0; i < this.m_Labels.Length; i++)
			{
				LocalizationManager.LocalizeCustom(this.m_Labels[i], i_Loc, Array.Empty<string>());
			}
		}

		public void SetText(string i_Text)
		{
			for (int i = 0; i < this.m_Labels.Length; i++)
			{
				this.m_Labels[i].text = i_Text;
			}
		}

		public Animator m_Animator;

		public MultiText m_TitleLabels;

		public TextMeshProUGUI[] m_Labels;

		public TextMeshProUGUI m_AlternativeLabel;
	}

	/// <summary>
	/// Description panel for one advanced row; m_DescriptionLoc holds a LocID name as a string and
	/// is localized in Init.
	/// </summary>
	[Serializable]
	private class AdvSettingsInfo
	{
		public GameObject m_DescriptionGO;

		public TextMeshProUGUI m_DescriptionLabel;

		[Enum(typeof(LocID), true, "", true)]
		public string m_DescriptionLoc;
	}
}
