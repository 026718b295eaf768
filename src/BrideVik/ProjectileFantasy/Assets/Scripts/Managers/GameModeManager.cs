using UnityEngine;
using UnityEngine.Video;
using System;
using System.Collections.Generic;

/// <summary>
/// Game mode manager.
/// </summary>
public class GameModeManager : Singleton<GameModeManager>
{
#region Fields

	private const string	 		DATA_RESOURCES			= "GameMode/";					/// <summary>Resource path for game mode files.</summary>

	/// <summary>
	/// Static, so CurrentGameMode is readable without an instance.
	/// </summary>
	private static GameMode 		m_GameMode;												/// <summary>The game mode.</summary>
	private GameModeData            m_GameModeData;											/// <summary>Data about this mode.</summary>

	private string					m_GameModeTitle;										/// <summary>Title.</summary>
	private string					m_GameModeMainDescription;								/// <summary>Description.</summary>
	private string					m_GameObjectivePart2;									/// <summary>Description.</summary>
	private bool 					m_IsTeamMode			= false;						/// <summary>bool if team mode.</summary>

	
#endregion
#region Properties

	/// <summary>The game mode.</summary>
	public static GameMode CurrentGameMode 	   	{ get { return m_GameMode; } }


	/// <summary>
	/// Loads every mode's data, keeps a mode when its enabled flag equals i_Enabled and its team
	/// flag matches a requested kind, then unloads the asset again. With both i_FFA and i_Team
	/// false, the result is always empty.
	/// </summary>
	public static List<GameMode> GetGameModes(bool i_Enabled, bool i_FFA, bool i_Team)
    {
        List<GameMode> gameModes = new List<GameMode>();

        string[] gameModesNames = System.Enum.GetNames(typeof(GameMode));
        for(int i = 0 ; i < gameModesNames.Length ; i++)
        {
            // COUNT is skipped, so no data asset is loaded for it.
            if(gameModesNames[i] == GameMode.COUNT.ToString())
            {
                continue;
            }

			GameModeData data = GetGameModeData(gameModesNames[i]);

			// True only when the flags are equal, so passing false returns just the disabled
			// modes, not all of them.
			bool right = (!i_Enabled && !data.IsEnabled) || (i_Enabled && data.IsEnabled);
			bool ffa = i_FFA && !data.IsTeamMode;
			bool team = i_Team && data.IsTeamMode;

			if(right && (ffa || team))
			{
				gameModes.Add((GameMode)System.Enum.Parse(typeof(GameMode), gameModesNames[i]));
			}
			// Each asset is released right after its flags are read, so the loop keeps at most one
			// loaded.
			Resources.UnloadAsset(data);
		}

		return gameModes;
    }

	/// <summary>Title of the game mode.</summary>
	public string Title         	{ get { return m_GameModeData != null ? m_GameModeData.Title : m_GameModeTitle; } }
	/// <summary>Main Description of the game mode.</summary>
	public string MainDescription   { get { return m_GameModeData != null ? m_GameModeData.MainDescription : m_GameModeMainDescription; } }
	/// <summary>Second part of the game objective.</summary>
	public string GameObjectivePart2	{ get { return m_GameModeData != null ? m_GameModeData.GameObjectivePart2 : m_GameObjectivePart2; } }

	/// <summary>
	/// Retrieves the title of a game mode.
	/// </summary>
	/// <param name="i_GameMode">Game Mode to retrieves.</param>
	/// <returns>Title string.</returns>
	public string GetGameTitle(GameMode i_GameMode)
	{
		// Reuses the loaded data for the current mode. Any other mode is loaded, read and unloaded
		// on each call.
		if(m_GameMode == i_GameMode && m_GameModeData != null)
		{
			return m_GameModeData.Title;
		}
		
		GameModeData gameModeData = GetGameModeData(i_GameMode);
		string gameModeTitle = gameModeData.Title;
		Resources.UnloadAsset(gameModeData);

		return gameModeTitle;
	}

	/// <summary>
	/// Retrieves the FirstTo data of a game mode.
	/// </summary>
	/// <param name="i_GameMode">Game Mode to retrieves.</param>
	/// <param name="i_Default">Default value.</param>
	/// <returns>Array of first to.</returns>
	public int[] GetFirstToValues(GameMode i_GameMode, out int i_Default)
	{
		if(m_GameMode == i_GameMode && m_GameModeData != null)
		{
			i_Default = m_GameModeData.DefaultFirstTo;
			return m_GameModeData.FirstToValues;
		}
		
		GameModeData gameModeData = GetGameModeData(i_GameMode);
		i_Default = gameModeData.DefaultFirstTo;

		int[] FirstToValues = gameModeData.FirstToValues;
		Resources.UnloadAsset(gameModeData);

		return FirstToValues;
	}

	/// <summary>HUD reference.</summary>
	public GameObject  PanelInHUD   { get { return m_GameModeData.GetPanelInHUD(); } }

	/// <summary>If game is enabled or disabled.</summary>
	public bool  IsGameEnabled     	{ get { return m_GameModeData.IsEnabled; } }
	/// <summary>If the game is played in teams.</summary>
	public bool  IsTeamMode			{ get { return m_GameModeData != null ? m_GameModeData.IsTeamMode : m_IsTeamMode; } }
	/// <summary>Scene to load.</summary>
	public string SceneToLoad       { get { return m_GameModeData.SceneToLoad; } }


	/// <summary>Video describing the mode.</summary>
	public VideoClip GameObjectiveClip          { get { return m_GameModeData.GameObjectiveClip; } } 
	/// <summary>If the mode has a secondary video.</summary>
	public bool HasSecondary	         { get { return m_GameModeData.HasSecondary; } } 
	/// <summary>Video describing the mode.</summary>
	public VideoClip GameObjectivePart2Clip          { get { return m_GameModeData.GameObjectivePart2Clip; } } 
	/// <summary>Video describing the mode.</summary>
	public VideoClip GameplayVideoClip          { get { return m_GameModeData.GameplayVideoClip; } } 

	public string Soundbank     			{ get { return m_GameModeData.SoundBank; } }
	
	/// <summary>Music.</summary>
	public string MusicID	 					{ get { return m_GameModeData.MusicID; } }
	/// <summary>Music.</summary>
	public string OneMinuteMusicID	 			{ get { return m_GameModeData.OneMinuteMusicID; } }
	/// <summary>Attract Music.</summary>
	public string AttractMusicID	 			{ get { return m_GameModeData.AttractMusicID; } }
	/// <summary>Stop music sound.</summary>
	public string StopMusicID	 				{ get { return m_GameModeData.StopMusicID; } }

	/// <summary>
	/// Retrieves the clip1 for a game mode.
	/// </summary>
	/// <param name="i_GameMode">Game Mode to retrieves.</param>
	/// <returns>VideoClip.</returns>
	public VideoClip GetVideoClip(GameMode i_GameMode)
	{
		if(m_GameMode == i_GameMode && m_GameModeData != null)
		{
			return m_GameModeData.GameplayVideoClip;
		}
		
		GameModeData gameModeData = GetGameModeData(i_GameMode);
		VideoClip video = gameModeData.GameplayVideoClip;
		Resources.UnloadAsset(gameModeData);

		return video;
	}

	/// <summary>
	/// Retrieves the clip2 for a game mode.
	/// </summary>
	/// <param name="i_GameMode">Game Mode to retrieves.</param>
	/// <returns>VideoClip.</returns>
	public VideoClip GetVideo2Clip(GameMode i_GameMode)
	{
		if(m_GameMode == i_GameMode && m_GameModeData != null)
		{
			return m_GameModeData.GameObjectiveClip;
		}
		
		GameModeData gameModeData = GetGameModeData(i_GameMode);
		VideoClip video = gameModeData.GameObjectiveClip;
		Resources.UnloadAsset(gameModeData);

		return video;
	}


#endregion
#region Methods

	private void Start()
	{
		// Without a GameManager, the data is never unloaded at game start.
		if(GameManager.Exists())
		{
			GameManager.Instance.RegisterOnGameStart(OnGameStart);
		}
	}

	private int m_PreviousDemo = -1;
	/// <summary>
	/// Sets a random game mode.
	/// </summary>
	public void SetRandomGameMode(List<int> i_Indices = null)
	{
		// Without i_Indices the mode is drawn from every enabled mode of both kinds. With a pool,
		// the caller's list is used up one draw per call and refilled with every enabled mode once
		// empty, so repeated calls cycle through all modes.
		List<GameMode> gameModes = GetGameModes(true, true, true);
		GameMode gameMode = JALVIBEXUtils.Random(gameModes);


		if(i_Indices != null)
		{
			if(i_Indices.Count == 0)
			{
				for(int i = 0 ; i < gameModes.Count ; i++)
				{
					i_Indices.Add((int)gameModes[i]);
				}
			}

			int randomIndex = JALVIBEXUtils.Random(i_Indices);
			// Takes the drawn value out for one redraw, so the same mode never comes twice in a
			// row while the pool holds more than one entry. The re-add puts it at the end of the
			// list.
			if(m_PreviousDemo == randomIndex && i_Indices.Count > 1)
			{
				int drawnIndex = randomIndex;
				i_Indices.Remove(drawnIndex);
				randomIndex = JALVIBEXUtils.Random(i_Indices);
				i_Indices.Add(drawnIndex);
			}
			// Pool entries are GameMode values cast to int, so the drawn value converts straight
			// back.
			gameMode 		= (GameMode)randomIndex;


			m_PreviousDemo = randomIndex;
			// Consumes the entry from the caller's list, which keeps the pool state between calls.
			i_Indices.Remove(randomIndex);
		}


		SetGameMode(gameMode);
	}

	/// <summary>
	/// Sets a game mode.
	/// </summary>
	/// <param name="i_GameMode">Game Mode to set.</param>
	public void SetGameMode(int i_GameMode)
	{
		SetGameMode((GameMode)i_GameMode);
	}
	
	public bool IsGameModeEnabled(GameMode i_GameMode)
	{
		if(m_GameMode == i_GameMode && m_GameModeData != null)
		{
			return m_GameModeData.IsEnabled;
		}
		
		GameModeData gameModeData = GetGameModeData(i_GameMode);
		bool isEnabled = gameModeData.IsEnabled;
		Resources.UnloadAsset(gameModeData);

		return isEnabled;
	}


	/// <summary>
	/// Sets a game mode.
	/// </summary>
	/// <param name="i_GameMode">Game Mode to set.</param>
	public void SetGameMode(GameMode i_GameMode)
	{
		// Releases the previous asset first, so only the current mode's data stays loaded.
		UnloadData();

		m_GameMode 					= i_GameMode;
		m_GameModeData 				= GetGameModeData(m_GameMode);

		// These copies keep Title, MainDescription, GameObjectivePart2 and IsTeamMode readable
		// after OnGameStart unloads the data.
		m_IsTeamMode 				= m_GameModeData.IsTeamMode;
		m_GameModeTitle 			= m_GameModeData.Title;
		m_GameModeMainDescription 	= m_GameModeData.MainDescription;
		m_GameObjectivePart2		= m_GameModeData.GameObjectivePart2;
	}

	/// <summary>Destroys data.</summary>
	private void UnloadData()
	{
		if(m_GameModeData != null)
		{
			Resources.UnloadAsset(m_GameModeData);
			m_GameModeData = null;
		}
	}

	/// <summary>
	/// Retrieves Game Mode Data based on the game mode.
	/// </summary>
	/// <param name="i_GameMode">Game mode.</param>
	/// <returns>Game Mode Data.</returns>
	private static GameModeData GetGameModeData(GameMode i_GameMode) 
	{
		return GetGameModeData(i_GameMode.ToString());
	}

	/// <summary>
	/// Retrieves GameModeData from resources.
	/// </summary>
	/// <param name="i_GameMode">GameMode.</param>
	/// <returns>GameModeData of game.</returns>
	private static GameModeData GetGameModeData(string i_GameMode)
	{
		// The asset under Resources/GameMode must carry the exact enum member name. When nothing
		// matches, Resources.Load returns null.
		return Resources.Load<GameModeData>(DATA_RESOURCES + i_GameMode);
	}

	/// <summary>
	/// After this, only the four properties with cached fallbacks can be read until SetGameMode
	/// runs again. The others read m_GameModeData directly.
	/// </summary>
	private void OnGameStart()
	{
		UnloadData();
	}


#endregion
}
