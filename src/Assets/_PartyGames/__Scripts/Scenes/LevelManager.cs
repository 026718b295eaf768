/*
 * Base for the per-level scene managers. On Start it records whether the scene has water, turns
 * off chaos-only objects and rebakes the nav mesh when chaos is off, and hooks player creation,
 * scene loading and tutorial completion, calling each handler at once when its manager is absent.
 * Spawning runs in two steps that share the static index lists: SetAvailableIndices picks which
 * ID-sorted spawn points are used and clears the rest, then SpawnPlayers hands those points to
 * humans first and CPUs after. The static lists outlive the scene, so a rematch reuses the
 * previous picks.
 */
using JALVIBEX;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

public abstract class LevelManager : SceneSingleton<LevelManager>{
	[Header("Sequences")]
	[SerializeField] private IntroSequenceData m_IntroSequenceData;
	[SerializeField] private RespawnSequenceData m_RespawnSequenceData;
	[SerializeField] private RoundsSequenceData m_RoundsSequenceData;
	[Header("AI")]
	[SerializeField] private BaseAIData m_EasyAIData;
	[SerializeField] private BaseAIData m_MediumAIData;
	[SerializeField] private BaseAIData m_HardAIData;
	[Header("Chaos")]
	[SerializeField] private GameObject[] m_ChaosObjToDeactivate;

	private List<SpawningPoint> m_AvailableSpawningPoints = new();

	/// <summary>
	/// Static, so it is shared by every level manager and readable without an instance; Start
	/// overwrites it in each scene, with -1 when no water is found.
	/// </summary>
	private static float m_WaterLevel = -1f;

	private static bool m_HasWater;
	/// <summary>
	/// Static so a rematch keeps them. After a non-rematch SetAvailableIndices, m_AvailableIndices
	/// holds one chosen spawn index per player in pick order. m_PreviousSelectedIndices holds the
	/// index each player got, humans first and then CPUs.
	/// </summary>
	private static List<int> m_AvailableIndices = new();
	private static List<int> m_PreviousSelectedIndices = new();

	public static bool HasWater => m_HasWater;
	public static float WaterLevel => m_WaterLevel;
	public static float WaterLevelPlayerOffset => m_WaterLevel - 0.7f;
	/// <summary>
	/// Falls back to zero when no respawn data is assigned.
	/// </summary>
	public float InvulnerabilityTime => m_RespawnSequenceData == null ? 0f : m_RespawnSequenceData.m_PlayerInvulnerability;
	public IntroSequenceData IntroData => m_IntroSequenceData;
	public RespawnSequenceData RSData => m_RespawnSequenceData;
	public RoundsSequenceData RoundsData => m_RoundsSequenceData;
	public BaseAIData CurrentAIData {
		get {
			// A difficulty outside these three cases yields null, and CreateAIPlayer still passes
			// that to SetupAIData.
			switch (DifficultyManager.Instance.GetCurrentDifficulty()) {
				case DifficultyManager.Difficulty.Easy: {
						return m_EasyAIData;
					}
				case DifficultyManager.Difficulty.Medium: {
						return m_MediumAIData;
					}
				case DifficultyManager.Difficulty.Hard: {
						return m_HardAIData;
					}
			}

			return null;
		}
	}

	protected virtual void Start() {
		StylizedWater.StylizedWater water = FindObjectOfType<StylizedWater.StylizedWater>();
		m_HasWater = water != null;
		if (water != null) {
			m_WaterLevel = water.transform.position.y;
		} else {
			m_WaterLevel = -1f;
		}

		
		// Chaos objects are deactivated before the bake, so the nav mesh is built with them
		// inactive.
		if (!SettingsManager.IsChaosOn) {
			for (int a = 0; a < m_ChaosObjToDeactivate.Length; a++) {
				m_ChaosObjToDeactivate[a].SetActive(false);
			}
			NavMeshManager.BakeNavMesh();
		}

		//! Setup Players
		if (PlayerManager.Exists()) {
			// Registers the handler for later and picks spawn points from the menu lists now;
			// without a PlayerManager the handler runs immediately instead.
			PlayerManager.Instance.RegisterOnPlayersCreated(OnPlayersCreated);
			SetAvailableIndices(PlayerManager.MenuPlayerInfos, PlayerManager.MenuCPUInfos);
		} else {
			OnPlayersCreated();
		}

		if (LoadingManager.Exists()) {
			LoadingManager.Instance.RegisterOnGameSceneLoaded(OnGameSceneLoaded);
		} else {
			OnGameSceneLoaded(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		}

		if (GameManager.Exists()) {
			GameManager.Instance.RegisterOnTutorialDone(OnTutorialDone);
		} else {
			OnTutorialDone();
		}

		// An online client that is not master also runs the scene-loaded handler immediately; the
		// handler ignores the empty name.
		if (OnlineManager.IsConnected && !OnlineManager.IsMaster) {
			OnGameSceneLoaded("");
		}
	}

	protected virtual void Update() {
	}

	/// <summary>
	/// Unregisters the three callbacks Start registered, each only if its manager still exists.
	/// </summary>
	protected override void OnDestroy() {
		base.OnDestroy();
		if (PlayerManager.Exists()) {
			PlayerManager.Instance.UnregisterOnPlayersCreated(OnPlayersCreated);
		}
		if (GameManager.Exists()) {
			GameManager.Instance.UnregisterOnTutorialDone(OnTutorialDone);
		}
		if (LoadingManager.Exists()) {
			LoadingManager.Instance.UnregisterOnGameSceneLoaded(OnGameSceneLoaded);
		}
	}

	protected virtual void OnTutorialDone() {
	}

	protected virtual void OnPlayersCreated() {
		//! Add players to camera script
		List<InGamePlayerInfo> inGamePlayers = PlayerManager.InGamePlayers;
		for (int a = 0; a < inGamePlayers.Count; a++) {
			// Every in-game player's transform becomes a camera target.
			CameraHelper.AddTarget(inGamePlayers[a].m_Player.transform, 1f, 1f, -1f);
		}
	}

	public virtual void SetAvailableIndices(List<MenuPlayerInfo> i_PlayerInfos, List<MenuPlayerInfo> i_CPUInfos) {
		SpawningPoint[] spawns = FindObjectsOfType<SpawningPoint>();
		// With no spawn points, both static lists are left as they were.
		if(spawns.Length == 0) {
			return;
		}

		// On a rematch the indices stored from the last match are kept, though the spawn point
		// list below is still filled.
		if(!GameManager.IsRematch) {
			m_AvailableIndices.Clear();
		}
		foreach(SpawningPoint spawnPoint in spawns) {
			if(spawnPoint != null) {
				m_AvailableSpawningPoints.Add(spawnPoint);
				if(!GameManager.IsRematch) {
					// Yields 0..n-1 for n non-null spawn points, matching positions in the
					// ID-sorted list below.
					m_AvailableIndices.Add(m_AvailableIndices.Count);
				}
			}
		}

		// Sorting by ID makes index k mean the k-th lowest ID, so the opposite pairing follows IDs
		// rather than the order in which the scene search returned the points.
		m_AvailableSpawningPoints = m_AvailableSpawningPoints.OrderBy(sp => sp.ID)
			.ToList();

		if(!GameManager.IsRematch) {
			int previousID = -1;
			int totalPlayers = (i_PlayerInfos.Count + i_CPUInfos.Count);
			List<int> sortedIndices = new List<int>();
			for(int a = 0; a < totalPlayers; a++) {
				// Even picks are random among the remaining indices, and odd picks take the spot
				// opposite the previous pick. For example, with three players a=0 draws 2, a=1
				// takes 6, and a=2 draws from what is left.
				int selectedIndex = a % 2 == 0 ?
					(m_AvailableIndices[UnityEngine.Random.Range(0, m_AvailableIndices.Count)]) :
					(GetOppositeSpawnIndex(previousID));

				sortedIndices.Add(selectedIndex);
				m_AvailableIndices.Remove(selectedIndex);
				previousID = selectedIndex;
			}


			// The list now holds only the chosen spots, in pick order.
			m_AvailableIndices = sortedIndices;
		}


		// Every spawn point not chosen is set up with -1 IDs. Online, only the master does this,
		// through RemoteSetup.
		for(int a = 0; a < spawns.Length; a++) {
			if(!m_AvailableIndices.Contains(a)) {
				if(OnlineManager.IsConnected) {
					if(OnlineManager.IsMaster) {
						m_AvailableSpawningPoints[a].RemoteSetup(-1, -1);
					}
				} else {
					m_AvailableSpawningPoints[a].Setup(-1, -1);
				}
			}
		}
	}

	/// <summary>
	/// Expects m_AvailableIndices to hold an entry for each player, as SetAvailableIndices leaves
	/// it. The chosen spots are handed out in random order, humans first.
	/// </summary>
	public virtual void SpawnPlayers(List<MenuPlayerInfo> i_PlayerInfos, List<MenuPlayerInfo> i_CPUInfos) {
		List<int> playerPriorities = new List<int>();
		for(int a = 0; a <= 7; a++) {
			playerPriorities.Add(a);
		}

		List<int> indices = new List<int>(m_AvailableIndices);

		if(!GameManager.IsRematch) {
			m_PreviousSelectedIndices.Clear();
		}

		for(int a = 0; a < i_PlayerInfos.Count; a++) {
			int index = indices[Random.Range(0, indices.Count)];
			if(!GameManager.IsRematch) {
				m_PreviousSelectedIndices.Add(index);
			}

			// On a rematch the random draw above is discarded, and the player gets the spot stored
			// at the same position in the last match.
			index = m_PreviousSelectedIndices[a];
			// Removing the used index keeps later random draws from picking it again.
			indices.Remove(index);

			i_PlayerInfos[a].m_TeamID = TeamID.NONE;
			playerPriorities.Remove(i_PlayerInfos[a].ControllerID);
			PlayerManager.CreatePlayer(i_PlayerInfos[a], m_AvailableSpawningPoints[index].Position, m_AvailableSpawningPoints[index].Rotation);

			if(OnlineManager.IsConnected) {
				if(OnlineManager.IsMaster) {
					m_AvailableSpawningPoints[index].RemoteSetup(i_PlayerInfos[a].PlayerID, i_PlayerInfos[a].ColorScheme);
				}
			} else {
				m_AvailableSpawningPoints[index].Setup(i_PlayerInfos[a].PlayerID, i_PlayerInfos[a].ColorScheme);
			}
		}

		for (int a = 0; a < i_CPUInfos.Count; a++) {
			int index = indices[Random.Range(0, indices.Count)];
			if(!GameManager.IsRematch) {
				m_PreviousSelectedIndices.Add(index);
			}

			// CPU entries sit after the humans' entries in the stored list.
			index = m_PreviousSelectedIndices[a + i_PlayerInfos.Count];
			indices.Remove(index);

			i_CPUInfos[a].m_TeamID = TeamID.NONE;
			CreateAIPlayer(i_CPUInfos[a], m_AvailableSpawningPoints[index].Position, m_AvailableSpawningPoints[index].Rotation);

			if(OnlineManager.IsConnected) {
				if(OnlineManager.IsMaster) {
					m_AvailableSpawningPoints[index].RemoteSetup(i_CPUInfos[a].PlayerID, i_CPUInfos[a].ColorScheme);
				}
			} else {
				m_AvailableSpawningPoints[index].Setup(i_CPUInfos[a].PlayerID, i_CPUInfos[a].ColorScheme);
			}
		}
	}

	/// <summary>
	/// Pairs i with i+4 for 0..7 (for example 2 and 6, in both directions); any other input returns
	/// -1.
	/// </summary>
	protected int GetOppositeSpawnIndex(int i_SpawnIndex) {
		switch(i_SpawnIndex) {
			case 0: return 4;
			case 1: return 5;
			case 2: return 6;
			case 3: return 7;
			case 4: return 0;
			case 5: return 1;
			case 6: return 2;
			case 7: return 3;
		}

		return -1;
	}
	
	protected Player CreateAIPlayer(MenuPlayerInfo i_PlayerInfo, Transform i_StartPosition) {
		return CreateAIPlayer(i_PlayerInfo, i_StartPosition.position, i_StartPosition.rotation);
	}

	/// <summary>
	/// Returns null if PlayerManager creates no player; otherwise the new player's AIBehaviour gets
	/// the data for the current difficulty.
	/// </summary>
	protected Player CreateAIPlayer(MenuPlayerInfo i_PlayerInfo, Vector3 i_StartPosition, Quaternion i_StartRotation) {
		Player player = PlayerManager.CreatePlayer(i_PlayerInfo, i_StartPosition, i_StartRotation);
		if (player != null) {
			player.GetComponent<AIBehaviour>()
				.SetupAIData(CurrentAIData);
		}
		return player;
	}

	/// <summary>
	/// The scene name is unused. FindObjectsOfTypeAll also returns inactive volumes, and volumes
	/// are only disabled here, never turned back on.
	/// </summary>
	private void OnGameSceneLoaded(string i_SceneName) {
		//! Disable post processing volumes when image effects are off
		if(GeneralOptionsManager.Exists()) {
			var volumes = Resources.FindObjectsOfTypeAll<PostProcessVolume>();

			bool postOn = GeneralOptionsManager.Instance.ImageEffectsEnabled;
			for(int a = 0; a < volumes.Length; a++) {
				if(!postOn) {
					volumes[a].enabled = false;
				} 
			}
		}
	}

	/// <summary>
	/// Turns on the volume and the ambient occlusion setting of its shared profile for ten frames,
	/// then turns occlusion off and restores the volume's earlier enabled state. It stops
	/// immediately when the profile has no occlusion setting. Because the profile is shared, every
	/// volume using it sees the change.
	/// </summary>
	private IEnumerator DelayAmbient(PostProcessVolume i_PPV) {
		bool wasEnabled = i_PPV.enabled;
		i_PPV.enabled = true;
		AmbientOcclusion ambientOcclusionLayer = i_PPV.sharedProfile.GetSetting<AmbientOcclusion>();
		if(ambientOcclusionLayer != null) {
			ambientOcclusionLayer.active = true;
		} else {
			yield break;
		}

		for(int a = 0; a < 10; a++) {
			yield return ProjectUtils.WaitFrame;
		}

		ambientOcclusionLayer.active = false;
		i_PPV.enabled = wasEnabled;
	}

	/// <summary>
	/// These do nothing in the base class and are left for subclasses to override.
	/// </summary>
	public virtual void JoinIn(Player i_Player) {
    }

    public virtual void DropOut(Player i_CPUPlayer) {
    }
}
