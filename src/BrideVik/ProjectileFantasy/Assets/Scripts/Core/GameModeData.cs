using UnityEngine;
using UnityEngine.Video;
using JALVIBEX.Attributes;

/// <summary>
/// Game mode data.
/// </summary>
public class GameModeData : ScriptableObject
{
#region Fields - Public

	[Header("Title")]
	[SerializeField, Enum(typeof(LocID), true)]	private string m_Title;	/// <summary>Title.</summary>
	public string Title { get { return m_Title; } }										/// <summary>Title.</summary>

	[Header("Description")]
	[SerializeField, Enum(typeof(LocID), true)]	private string m_MainDescription;		/// <summary>Main description.</summary>
	public string MainDescription { get { return m_MainDescription; } }									/// <summary>Main description.</summary>

	[SerializeField, Enum(typeof(LocID), true)]	private string m_GameObjectivePart2 = LocID.COUNT.ToString();	/// <summary>Second part of the game objective.</summary>
	public string GameObjectivePart2 { get { return m_GameObjectivePart2; } }											/// <summary>Second part of the game objective.</summary>


#endregion
#region Fields - Public - Advanced UI

	[Header("UI")]
	[SerializeField] private ResourcesObject m_PanelInHUD;					/// <summary>HUD reference.</summary>

	/// <summary>
	/// Retrieves the Panel in HUD.
	/// </summary>
	/// <returns>GameObject.</returns>
	public GameObject GetPanelInHUD()
	{
		if(string.IsNullOrEmpty(m_PanelInHUD.m_Name))
		{
			return null;
		}

		return m_PanelInHUD.Load<GameObject>();
	}

	/// <summary>If this mode is enabled or should be disabled.</summary>
	public bool IsEnabled       { get { return UnlockableManager.IsGameModeUnlocked((GameMode)System.Enum.Parse(typeof(GameMode), name)) && m_IsEnabled; } }   


#endregion
#region Fields - Private

	[Header("Parameters")]
	[SerializeField]							private bool 	m_IsEnabled      	= true;				/// <summary>If this mode is enabled.</summary>
	[SerializeField, Enum(typeof(SceneID), true)]	private string	m_SceneToLoad		= SceneID.COUNT.ToString();		/// <summary>Scene to load.</summary>
	[SerializeField]							private bool 	m_IsTeamMode        = false;		/// <summary>If this mode is played in teams.</summary>

#endregion
#region Properties

	/// <summary>If this mode is played in teams.</summary>
	public bool   	IsTeamMode          { get { return m_IsTeamMode; } }
	/// <summary>Scene to load.</summary>
	public string   SceneToLoad         { get { return m_SceneToLoad; } }


#endregion
#region Fields - Private - Advanced UI

	[Header("Advanced Settings")]
	[SerializeField]							private int   m_DefaultFirstTo  	= 3;		/// <summary>Default score to reach.</summary>
	[SerializeField] private int[] m_FirstToValues    = null;		/// <summary>Available scores to reach.</summary>

#endregion
#region Properties

	/// <summary>Default score to reach.</summary>
	public int DefaultFirstTo { get { return m_DefaultFirstTo; } }
	/// <summary>Available scores to reach.</summary>
	public int[] FirstToValues { get { return m_FirstToValues; } }

#endregion
#region Fields - Private - Videos

	[Header("Video")]
	[SerializeField] private VideoClip m_GameObjectiveClip       	= null;					/// <summary>Video clip.</summary>
	[SerializeField] private bool m_HasSecondaryClip	= false;								/// <summary>If there is a secondary clip.</summary>
	[SerializeField] private VideoClip m_GameObjectivePart2Clip		= null;					/// <summary>Video clip.</summary>
	[SerializeField] private VideoClip m_GameplayVideoClip         	= null;					/// <summary>Video clip.</summary>
	[SerializeField] private bool m_IsDemoEnabled       			= false;				/// <summary>If the demo is enabled.</summary>

#endregion
#region Properties

	/// <summary>Game objective clip.</summary>
	public VideoClip GameObjectiveClip      { get { return m_GameObjectiveClip; } }
	/// <summary>If there is a secondary clip.</summary>
	public bool HasSecondary	      { get { return m_HasSecondaryClip; } }
	/// <summary>Second game objective clip.</summary>
	public VideoClip GameObjectivePart2Clip		   { get { return m_GameObjectivePart2Clip; } }
	/// <summary>Gameplay clip.</summary>
	public VideoClip GameplayVideoClip        { get { return m_GameplayVideoClip; } }


#endregion 
#region Fields - Private - Sounds

	[Header("Sounds")]
	[SerializeField, Enum(typeof(SoundBankID), true)]	private string m_SoundBank;	/// <summary>Sound bank of the music.</summary>
	[SerializeField, Enum(typeof(SoundID), true)]		private string m_MusicID		= SoundID.COUNT.ToString();		/// <summary>Music to play.</summary>
	[SerializeField, Enum(typeof(SoundID), true)]		private string m_OneMinuteMusicID = SoundID.COUNT.ToString();		/// <summary>Music to play in the last minute.</summary>
	[SerializeField, Enum(typeof(SoundID), true)]		private string m_AttractMusicID = SoundID.COUNT.ToString();		/// <summary>Attract music to play.</summary>
	[SerializeField, Enum(typeof(SoundID), true)]		private string m_StopMusicID	= SoundID.COUNT.ToString();		/// <summary>Sound to play to stop current music.</summary>


#endregion 
#region Properties 

	/// <summary>Sound Bank of the music.</summary>
	public string	SoundBank	 		{ get { return m_SoundBank; } } 
	/// <summary>Music to play.</summary>
	public string	MusicID	 			{ get { return m_MusicID; } } 
	/// <summary>Music to play in the last minute.</summary>
	public string	OneMinuteMusicID 	{ get { return m_OneMinuteMusicID != SoundID.COUNT.ToString() ? m_OneMinuteMusicID : m_MusicID; } } 
	/// <summary>Attract music to play.</summary>
	public string	AttractMusicID 		{ get { return m_AttractMusicID; } }
	/// <summary>Sound to play to stop current music.</summary>
	public string	StopMusicID 		{ get { return m_StopMusicID; } }


#endregion 
}
