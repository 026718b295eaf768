using System.Collections;
using JALVIBEX.Save;
using JALVIBEX.Input;
using UnityEngine;
using System;
using System.Collections.Generic;
using Photon.Pun;

/// <summary>
/// Option manager at the game level.
/// </summary>
public class GeneralOptionsManager : Singleton<GeneralOptionsManager>
{
#region Variables - Modifiable

	/// <summary>
	/// Screen aspect ratios are rounded to two decimals before comparing, e.g. 1920/1080 = 1.7777
	/// gives 1.78. Only resolutions matching an entry here are offered.
	/// </summary>
	private readonly float[] 	SUPPORTED_ASPECT_RATION 	= {1.78f};							/// <summary>Aspect Ratio for the resolutions.</summary>
	/// <summary>
	/// Indexed by the saved quality, which UpdateQuality clamps to 0..2, so this must keep three
	/// entries: 0 maps to level 0, 1 to level 3, 2 to level 5.
	/// </summary>
	private readonly int[] 		QUALITY_LEVELS				= {0, 3, 5};						/// <summary>Quality preset.</summary>

	/// <summary>
	/// Enum.GetNames orders names by value, so a position here differs from the enum value. For
	/// example, Europe sits at 1 but is worth 5.
	/// </summary>
	private readonly string[] 	REGIONS_NAME				= Enum.GetNames(typeof(RegionType));	/// <summary>Regions available.</summary>
	private readonly int 		REGIONS_COUNT				= Enum.GetNames(typeof(RegionType)).Length;	/// <summary>Regions available.</summary>


#endregion
#region Variables - Constant

	// --- Save key

	private const string 	OPTIONS_SAVE_KEY				= "GeneralOptions";		/// <summary>Save key.</summary>

	// --- Default values

	private const int 		DEFAULT_RESOLUTION 				= 5;					/// <summary>Default value for resolution.</summary>

#endregion
#region Properties - Get Saved Data

	// --- Sound

	/// <summary>The sfx volume of the game.</summary>
	public float SFXVolume  	 	{ get { return m_SaveData.m_SFXVolume; } set { m_SaveData.m_SFXVolume = Mathf.Clamp01(value); WwiseManager.SetRTPC(RTPCID.SFXVolume, m_SaveData.m_SFXVolume, uint.MaxValue); } } 
	/// <summary>The music volume of the game.</summary>
	public float MusicVolume	 	{ get { return m_SaveData.m_MusicVolume; }  set { m_SaveData.m_MusicVolume = Mathf.Clamp01(value); WwiseManager.SetRTPC(RTPCID.MusicVolume, m_SaveData.m_MusicVolume, uint.MaxValue);} }
	
	/// <summary>The language of the game.</summary>
	public SystemLanguage Language	 			{ get { return m_SaveData.m_Language; }  set { m_SaveData.m_Language = value; } }

	// --- Resolution

	/// <summary>If there is other resolution available than the current one.</summary>
	public bool HasOtherResolutions		{ get { return m_AvailableResolutions.Count > 1; } }
	/// <summary>Text of the current resolution.</summary>
	public string ResolutionText		
	{ 
		get 
		{ 
			// -1 or an index past the list shows the live screen size instead.
			return m_SaveData.m_Resolution == -1 || m_SaveData.m_Resolution >= m_AvailableResolutions.Count ? (Screen.width + "x" + Screen.height) : m_AvailableResolutions[m_SaveData.m_Resolution].x + "x" + m_AvailableResolutions[m_SaveData.m_Resolution].y;
		} 
	}

	// --- Vibration

	/// <summary>Vibration enabled.</summary>
	public bool VibrationEnabled		{ get { return m_SaveData.m_Vibration; } }

	// --- VSync

	/// <summary>VSync option.</summary>
	public bool VSyncEnabled			{ get { return m_SaveData.m_VSync; } }

	// --- Quality

	/// <summary>Quality.</summary>
	public int QualityPreset			{ get { return m_SaveData.m_Quality; } }
	/// <summary>Quality.</summary>
	public string QualityPresetText	
	{ 
		get 
		{
			switch(m_SaveData.m_Quality)
			{
				case 0: return LocalizationManager.GetString(LocID.Setting_Low);
				case 1: return LocalizationManager.GetString(LocID.Setting_Medium);
				// Any value other than 0 and 1 reads as High.
				default: return LocalizationManager.GetString(LocID.Setting_High);
			}
		} 
	}

	// --- Image Effects

	/// <summary>Post processing enabled.</summary>
	public bool ImageEffectsEnabled		{ get { return m_SaveData.m_Effects; } }

	// --- Monitor

	/// <summary>Monitor we're currently using.</summary>
	public int MonitorID				{ get { return m_SaveData.m_Monitor; } }

	// --- Region

	/// <summary>Current Region.</summary>
	public string CurrentRegion         { get { return GetRegionCodeByType((RegionType)m_SaveData.m_Region); } }
	/// <summary>Current Displayed Region.</summary>
	public string CurrentDisplayedRegion{ get { return GetRegionLocByType((RegionType)m_SaveData.m_Region); } }
	/// <summary>
	/// Set while ChangeMonitor runs, and UpdateMonitor ignores input until it clears.
	/// </summary>
	private bool m_ChangingMonitor = false;

#endregion
#region Fields - Private - Options

	/// <summary>
	/// Option Data that will be saved.
	/// </summary>
	[Serializable]
	private class SaveData
	{
		// --- Display

		public int          m_Resolution    	= 0;		/// <summary>Resolution index in m_Resolutions.</summary>
		public bool         m_VSync     		= false;	/// <summary>VSync enabled.</summary>

		// --- Sound

		public float m_SFXVolume	        = 1.0f;		/// <summary>SFX Volume.</summary>
		public float m_MusicVolume			= 1.0f;		/// <summary>Music Volume.</summary>
		public SystemLanguage m_Language	= SystemLanguage.Unknown;		/// <summary>Language.</summary>
		/// <summary>
		/// Holds the RegionType value, not its position in REGIONS_NAME.
		/// </summary>
		public int m_Region					= 0;		/// <summary>Region.</summary>

		// --- Camera

		public bool m_Vibration				= true;		/// <summary>Vibration.</summary>
		public int m_Quality 				= 2;		/// <summary>Quality.</summary>
		public bool m_Effects               = true;		/// <summary>Toggle for effects.</summary>
		/// <summary>
		/// -1 lets ProcessMonitor pick the first active display.
		/// </summary>
		public int m_Monitor                = -1;		/// <summary>Monitor that we use.</summary>

		// --- XInput

		public bool m_XInputEnabled = true;		/// <summary>If XInput is enabled or not.</summary>
	}

	/// <summary>
	/// Available region types.
	/// </summary>
	private enum RegionType
	{
		/// <summary>
		/// These numbers are what the save file holds, so renumbering shifts existing saved
		/// regions.
		/// </summary>
		Auto 		= 0,
		Europe 		= 5,
		India 		= 6,
		Japan 		= 7,
		SouthAmerica= 11,
		USAEast 	= 12,
		USAWest 	= 13,
	}

	private List<UnityEngine.Vector2Int>		m_AvailableResolutions = new List<Vector2Int>();		/// <summary>All available resolutions.</summary>
	private SaveData				    		m_SaveData;							/// <summary>Option Save Data.</summary>

#endregion

#region Methods - Init

	/// <summary>Monobehaviour Awake.</summary>
    protected override void Awake()
    {
		base.Awake();
		// Loading in Awake applies the saved options before any Start runs.
		Load();
	}

	private void Start()
	{
	}

	/// <summary>
	/// Processes All the resolusions and will verify if the current resolution is on the list, if it's not then she'll just remove it.
	/// </summary>
	public void ProcessResolutions()
	{
		// Screen.resolutions can list a size once per refresh rate, so each width and height is
		// kept only once.
		m_AvailableResolutions.Clear();
		
		for(int i = 0 ; i < Screen.resolutions.Length; i++)
		{
			float roundResolution = GetRoundResolution((float)Screen.resolutions[i].width/(float)Screen.resolutions[i].height);
			for(int j = 0 ; j < SUPPORTED_ASPECT_RATION.Length; j++)
			{
				if(roundResolution == SUPPORTED_ASPECT_RATION[j] && !ResolutionExists(Screen.resolutions[i].width, Screen.resolutions[i].height))
				{
					m_AvailableResolutions.Add(new Vector2Int(Screen.resolutions[i].width, Screen.resolutions[i].height));
				}
			}
		}

		// -1 means no chosen entry. Adopt the entry matching the current screen, and save only if
		// one matches.
		if(m_SaveData.m_Resolution == -1)
		{
			int id = -1;
			for(int i = 0 ; i < m_AvailableResolutions.Count ; i++)
			{
				if(m_AvailableResolutions[i].x == Screen.width)
				{
					if(m_AvailableResolutions[i].y == Screen.height)
					{
						id = i;
					}
				}
			}
			
			if(id != -1)
			{
				m_SaveData.m_Resolution = id;
				Save();
			}
		}
		else if(m_SaveData.m_Resolution >= m_AvailableResolutions.Count)
		{
			// A stale index after the list shrank falls back to -1, which shows the live screen
			// size.
			m_SaveData.m_Resolution = -1;
			Save();
		}
	}


	/// <summary>Updates Resolution Text value.</summary>
	public void UpdateResolution(bool i_Increase)
	{
		if(m_AvailableResolutions.Count > 1)
		{
			int previousRes = m_SaveData.m_Resolution;
			
			// From -1 either step lands on 0 after the clamp, e.g. -1 - 1 = -2 clamps to 0.
			m_SaveData.m_Resolution += i_Increase ? 1 : -1;
			m_SaveData.m_Resolution = Mathf.Clamp(m_SaveData.m_Resolution, 0, m_AvailableResolutions.Count - 1);
			
			if(previousRes != m_SaveData.m_Resolution)
			{
				ForceResolution(m_SaveData.m_Resolution);
			}
		}
	}

	/// <summary>Forces a resolution.</summary>
	private void ForceResolution(int i_Resolution)
	{
		// With one entry or none, nothing is applied. Resolutions are always set fullscreen.
		if(m_AvailableResolutions.Count > 1 && i_Resolution < m_AvailableResolutions.Count)
		{
			m_SaveData.m_Resolution = i_Resolution;
			Screen.SetResolution(m_AvailableResolutions[m_SaveData.m_Resolution].x, m_AvailableResolutions[m_SaveData.m_Resolution].y, true);
		}
	}

	private float GetRoundResolution(float i_Value) 
	{
		// Rounds to two decimals, e.g. 1280/1024 = 1.25 and 1366/768 = 1.7786 gives 1.78.
		return (Mathf.Round(i_Value * 100)) / 100;
	}

	/// <summary>
	/// Verifies if a resolution is on the list.
	/// </summary>
	private bool ResolutionExists(int i_Width, int i_Height)
	{
		for(int i = 0 ; i < m_AvailableResolutions.Count ; i++)
		{
			if(m_AvailableResolutions[i].x == i_Width)
			{
				if(m_AvailableResolutions[i].y == i_Height)
				{
					return true;
				}
			}
		}

		return false;
	}

#endregion
#region Methods - Update

	/// <summary>Updates Vibration value.</summary>
	public void UpdateVibration (bool i_Increase) 
	{
		// Toggles regardless of i_Increase.
		m_SaveData.m_Vibration = !m_SaveData.m_Vibration;
	}

	/// <summary>
	/// Vsync Options.
	/// </summary>
	public void UpdateVSync(bool i_Increase)
	{
		m_SaveData.m_VSync = !m_SaveData.m_VSync;

		// A count of 1 waits for every vertical blank; 0 turns VSync off.
		QualitySettings.vSyncCount = m_SaveData.m_VSync ? 1 : 0;
	}

	/// <summary>
	/// Updates quality.
	/// </summary>
	public void UpdateQuality (bool i_Increase, bool i_UpdateOnly = false) 
	{
		// With i_UpdateOnly the saved preset is only reapplied, as Load does.
		if(!i_UpdateOnly)
		{
			m_SaveData.m_Quality += i_Increase ? 1 : -1;
			m_SaveData.m_Quality = Mathf.Clamp(m_SaveData.m_Quality, 0, 2);
		}

		QualitySettings.SetQualityLevel(QUALITY_LEVELS[m_SaveData.m_Quality]);
	}

	/// <summary>
	/// Updates image effects.
	/// </summary>
	public void UpdateImageEffects (bool i_Increase) 
	{
		m_SaveData.m_Effects = !m_SaveData.m_Effects;
	}

	/// <summary>
	/// Updates monitor.
	/// </summary>
	public void UpdateMonitor (bool i_Increase) 
	{
		if(!m_ChangingMonitor)
		{
			Display[] displays = Display.displays;

			int previousMonitor = m_SaveData.m_Monitor;
			
			m_SaveData.m_Monitor += i_Increase ? 1 : -1;
			// Clamped to the existing displays; from -1 a decrease also lands on 0.
			m_SaveData.m_Monitor = Mathf.Clamp(m_SaveData.m_Monitor, 0, displays.Length - 1);
			
			if(previousMonitor != m_SaveData.m_Monitor)
			{
				StartCoroutine(ChangeMonitor(m_SaveData.m_Monitor));
			}
		}
	}

	/// <summary>
	/// Processes monitor at load phase.
	/// </summary>
	private void ProcessMonitor()
	{
		Display[] displays = Display.displays;

		// An unset or out-of-range monitor picks the first active display and saves it without
		// switching.
		if(m_SaveData.m_Monitor == -1 || m_SaveData.m_Monitor >= displays.Length)
		{
			for(int i = 0 ; i < displays.Length ; i++)
			{
				if(displays[i].active)
				{
					m_SaveData.m_Monitor = i;
					Save();
					return;
				}
			}
		}
		else
		{
			StartCoroutine(ChangeMonitor(m_SaveData.m_Monitor));
		}
	}

	/// <summary>
	/// Coroutine that changes the current monitor.
	/// </summary>
	private IEnumerator ChangeMonitor(int i_Target)
	{
		m_ChangingMonitor = true;
		// Captured before the temporary 800x600 step, so the original size can be restored.
		int screenWidth = Screen.width;
		int screenHeight = Screen.height;

		Debug.LogError("Updating Monitor: " + i_Target);

		Display[] displays = Display.displays;
		for(int i = 0 ; i < displays.Length ; i++)
		{
			if(displays[i].active)
			{
				displays[i].SetParams(0, 0, 0, 0);
			}
		}
		Display.displays[i_Target].Activate();

		// The resolution is changed here and set back to the captured size one frame later.
		Screen.SetResolution(800, 600, true);

		yield return null;
	
		Screen.SetResolution(screenWidth, screenHeight, true);

		yield return new WaitForSeconds(0.25f);

		// Cleared before the loop below, so further monitor changes are accepted while it runs.
		m_ChangingMonitor = false;

		// Re-targets every camera each frame, including cameras created later, until another
		// monitor is chosen. The coroutine then ends at its next check.
		while(m_SaveData.m_Monitor == i_Target)
		{
			Camera[] cams = FindObjectsOfType<Camera>();
			for(int i = 0 ; i < cams.Length; i++)
			{
				cams[i].targetDisplay = i_Target;
			}
			yield return new WaitForEndOfFrame();
		}
	}

	/// <summary>
	/// Updates Regions
	/// </summary>
	public void UpdateRegion(bool i_Increase, bool i_UpdateOnly = false) 
	{
		// An undefined saved value turns into a number string, which is not in REGIONS_NAME, so it
		// falls back to index 0 (Auto).
		string regionName = ((RegionType)m_SaveData.m_Region).ToString();
		int regionId = Array.IndexOf(REGIONS_NAME, regionName);

		if(regionId == -1 || regionId >= REGIONS_COUNT)
		{
			regionId = 0;
		}

		if(!i_UpdateOnly)
		{
			regionId += i_Increase ? 1 : -1;
			regionId = regionId.Wrap(0, REGIONS_COUNT - 1);
		}

		if(Enum.IsDefined(typeof(RegionType), REGIONS_NAME[regionId]))
		{
			// Stores the enum value, e.g. Japan stores 7, not its position 3.
			m_SaveData.m_Region = (int)Enum.Parse(typeof(RegionType), REGIONS_NAME[regionId]);
		}
	}

	/// <summary>
	/// Retrieves the region name displayed by type.
	/// </summary>
	/// <param name="i_Type">Region Type.</param>
	/// <returns>Region Type.</returns>
	private string GetRegionLocByType(RegionType i_Type)
	{
		switch(i_Type)
		{
			default: return LocalizationManager.GetString(LocID.Online_Region_Unknown);
			case RegionType.Auto: return LocalizationManager.GetString(LocID.Online_Region_Auto);
			case RegionType.Europe: return  LocalizationManager.GetString(LocID.Online_Region_Europe);
			case RegionType.India: return  LocalizationManager.GetString(LocID.Online_Region_India);
			case RegionType.Japan: return  LocalizationManager.GetString(LocID.Online_Region_Japan);
			case RegionType.SouthAmerica: return  LocalizationManager.GetString(LocID.Online_Region_SouthAmerica);
			case RegionType.USAEast: return  LocalizationManager.GetString(LocID.Online_Region_USAEast);
			case RegionType.USAWest: return  LocalizationManager.GetString(LocID.Online_Region_USAWest);
		}
	}

	/// <summary>
	/// Gets the current region name of the connected region.
	/// </summary>
	/// <returns>Localized region name.</returns>
	public static string GetRegionLoc()
	{
		// A null or unlisted cloud region takes the default case, since a switch on a null string
		// goes to default.
		switch(PhotonNetwork.CloudRegion)
		{
			default: return LocalizationManager.GetString(LocID.Online_Region_Unknown);
			case "asia": return LocalizationManager.GetString(LocID.Online_Region_Asia);
			case "au": return  LocalizationManager.GetString(LocID.Online_Region_Australia);
			case "cae": return  LocalizationManager.GetString(LocID.Online_Region_CanadaEast);
			case "eu": return  LocalizationManager.GetString(LocID.Online_Region_Europe);
			case "in": return  LocalizationManager.GetString(LocID.Online_Region_India);
			case "jp": return  LocalizationManager.GetString(LocID.Online_Region_Japan);
			case "ru": return  LocalizationManager.GetString(LocID.Online_Region_Russia);
			case "rue": return  LocalizationManager.GetString(LocID.Online_Region_RussiaEast);
			case "sa": return  LocalizationManager.GetString(LocID.Online_Region_SouthAmerica);
			case "kr": return  LocalizationManager.GetString(LocID.Online_Region_SouthKorea);
			case "us": return  LocalizationManager.GetString(LocID.Online_Region_USAEast);
			case "usw": return  LocalizationManager.GetString(LocID.Online_Region_USAWest);
		}
	}

	/// <summary>
	/// Retrieves the region name by type.
	/// </summary>
	/// <param name="i_Type">Region Type.</param>
	/// <returns>Region Type.</returns>
	private string GetRegionCodeByType(RegionType i_Type)
	{
		switch(i_Type)
		{
			default: return "";
			case RegionType.Europe: return "eu";
			case RegionType.India: return "in";
			case RegionType.Japan: return "jp";
			case RegionType.SouthAmerica: return "sa";
			case RegionType.USAEast: return "us";
			case RegionType.USAWest: return "usw";
		}
	}

	/// <summary>
	/// Updates the XBox controller option.
	/// </summary>
	public void UpdateXInput()
	{
		// Only records Rewired's current setting; nothing is written until Save is called.
		m_SaveData.m_XInputEnabled = Rewired.ReInput.configuration.useXInput;
	}
	/// <summary>
	/// Clears the progress backed at this level.
	/// </summary>
	public void ClearProgress()
	{
		AchievementManager.Instance.ClearSave();

		UnlockableManager.ClearSave();
		ShopManager.ClearSave();
	}

#endregion
#region Methods - Save / Load

	/// <summary>
	/// Saves this manager preferences.
	/// </summary>
	public void Save() 
	{
		try
		{
			// On failure the exception is logged and the saving overlay is not shown.
			SaveGame.Save(OPTIONS_SAVE_KEY, m_SaveData);
		}
		catch(Exception e)
		{
			Debug.LogException(e);
			return;
		}

		SavingOverlayWindow.Show();
	}

	/// <summary>
	/// Loads the saved preferences.
	/// </summary>
	private void Load() 
	{
		m_SaveData = SaveGame.Load<SaveData>(OPTIONS_SAVE_KEY);

		// When no save exists, defaults are written at once.
		if(m_SaveData == null)
		{
			m_SaveData = new SaveData();
			Save();
		}
		// The self-assignment runs the setters, which clamp to 0..1 and push the volumes to Wwise.
		SFXVolume = SFXVolume;
		MusicVolume = MusicVolume;
		// Normalises an undefined saved region to Auto without stepping it.
		UpdateRegion(true, true);

		// Needs m_SaveData loaded, since it may rewrite and save the resolution index.
		ProcessResolutions();

		QualitySettings.vSyncCount = m_SaveData.m_VSync ? 1 : 0;
		UpdateQuality(true, true);
		InputHelper.SetXInput(m_SaveData.m_XInputEnabled);

		// -1 keeps whatever resolution the screen already has.
		if(m_SaveData.m_Resolution != -1)
		{
			ForceResolution(m_SaveData.m_Resolution);
		}
	}
	#endregion
}
