/*
 * Runs the orb-collecting level. It keeps a list of live orbs at or above a minimum count that
 * grows with the number of players, spawning each orb over the network or locally. Other code can
 * ask it for a random orb or the nearest orb outside a given player's zone. Orbs are topped up at
 * start, whenever one is destroyed, and when a timer runs out during play, but only while
 * OnlineManager.IsModifiable. After players are created it caches spawn points, stops player feet
 * from colliding with base colliders, and on each death resets that player's start position to its
 * spawn point.
 */
using System.Collections.Generic;
using UnityEngine;

public class CollectorLevelManager : LevelManager
{
	#region HeaderData
	[Header("Orbs References")]
	[SerializeField]
	private GameObject m_SmallOrbPrefab;
	[SerializeField]
	private GameObject m_SmallGoldenOrbPrefab;
	[SerializeField]
	private GameObject m_BigOrbPrefab;
	[SerializeField]
	private GameObject m_BigGoldenOrbPrefab;

	[SerializeField]
	private GroundRotation m_RingRotation;

	[Header("Tweaks")]
	[SerializeField]
	private float m_GoldenChance = 0.1f;
	[SerializeField]
	private float m_SpawnRadius = 10f;
	#endregion

	/// <summary>
	/// Seconds between periodic top-ups; SpawnOrb also resets the timer, so the check runs this
	/// long after the latest spawn.
	/// </summary>
	private const float ORBS_CHECK_TIME = 5.0f;

	/// <summary>
	/// Entries become null once an orb's GameObject is destroyed (Unity's overloaded ==), so each
	/// reader prunes nulls before use.
	/// </summary>
	private List<CollectorOrb> m_SpawnedOrbs = new List<CollectorOrb>();
	private List<PlayerCollectorScore> m_CollectorScores = new List<PlayerCollectorScore>();

	/// <summary>
	/// Set once in Start and used as the floor for every top-up loop.
	/// </summary>
	private int m_MinOrbs;
	private float m_OrbsCheckTimer;
	private CollectorSpawnPoint[] m_CollectorSPs;
	public static CollectorLevelManager Instance
	{
		get
		{
			// Yields null if the scene's LevelManager is a different subclass.
			return SceneSingleton<LevelManager>.m_Instance as CollectorLevelManager;
		}
	}

	#region Utilities
	/// <summary>
	/// Starts at a random index and walks forward with wraparound, returning the first orb whose
	/// ZonePlayerID differs from the ignored ID; null if the list is empty or no orb qualifies.
	/// </summary>
	public CollectorOrb GetRandomOrb(int i_IgnorePlayerID)
	{
		if(m_SpawnedOrbs.Count == 0)
		{
			return null;
		}

		ValidateSpawnedOrbs();

		int RandomIndex = UnityEngine.Random.Range(0, m_SpawnedOrbs.Count);
		
		for(int i = 0; i < m_SpawnedOrbs.Count; ++i)
		{
			if(m_SpawnedOrbs[i] == null)
			{
				m_SpawnedOrbs.RemoveAt(i);
				--i;

				// Removal shifts entries down; if RandomIndex now lies past the end, the search
				// stops and returns null.
				if (RandomIndex >= m_SpawnedOrbs.Count)
				{
					break;
				}

				continue;
			}

			if (m_SpawnedOrbs[RandomIndex].ZonePlayerID != i_IgnorePlayerID)
			{
				return m_SpawnedOrbs[RandomIndex];
			}

			// Example: with 4 orbs and RandomIndex 3 in the ignored zone, the next candidate is
			// index 0.
			RandomIndex++;
			if(RandomIndex >= m_SpawnedOrbs.Count)
			{
				RandomIndex = 0;
			}
		}

		return null;

	}

	/// <summary>
	/// Linear scan on squared distance, which avoids a square root but ranks the same; nulls are
	/// pruned in place, and null is returned when no orb outside the ignored zone exists.
	/// </summary>
	public CollectorOrb GetClosestOrb(Vector3 i_SourcePosition, int i_IgnorePlayerID)
	{
		int ClosestOrbIndex = -1;
		float ClosestDistance = float.PositiveInfinity;

		for (int i = 0; i < m_SpawnedOrbs.Count; ++i)
		{
			if(m_SpawnedOrbs[i] == null)
			{
				m_SpawnedOrbs.RemoveAt(i);
				// Step back so the entry shifted into slot i is checked next.
				--i;

				continue;
			}
			else if(m_SpawnedOrbs[i].ZonePlayerID == i_IgnorePlayerID)
			{
				continue;
			}

			float DistanceSqr = (m_SpawnedOrbs[i].transform.position - i_SourcePosition).sqrMagnitude;

			if(DistanceSqr < ClosestDistance)
			{
				ClosestDistance = DistanceSqr;
				ClosestOrbIndex = i;
			}
		}

		if(ClosestOrbIndex == -1)
		{
			return null;
		}

		return m_SpawnedOrbs[ClosestOrbIndex];
	}

	public CollectorSpawnPoint GetSpawnPointByID(int i_PlayerID)
	{
		// Spawn points are cached only by IgnoreBaseCollision, so before that this returns null.
		if(m_CollectorSPs == null)
		{
			return null;
		}

		for(int i = 0; i < m_CollectorSPs.Length; ++i)
		{
			if(m_CollectorSPs[i].PlayerID == i_PlayerID)
			{
				return m_CollectorSPs[i];
			}
		}

		return null;
	}
	#endregion

	#region GetsSets
	public List<PlayerCollectorScore> CollectorScores
	{
		get { return m_CollectorScores; }
	}
	#endregion

	protected override void Start()
	{
		base.Start();

		//Calculate amount of orbs
		m_MinOrbs = Mathf.CeilToInt(PlayerManager.TotalPlayers * 0.5f);
		if (m_MinOrbs == 0)
			m_MinOrbs = 2;

		for (int i = 0; i < m_MinOrbs; ++i)
		{
			// About a quarter of orbs are big (value <= 0.25).
			SpawnOrb(UnityEngine.Random.value <= 0.25f);
		}

		AchievementProcess.SetCurrent(AchievementID.Marbles_500Points);
	}

	protected override void Update()
	{
		base.Update();

		if(OnlineManager.IsModifiable && GameManager.IsInGameState)
		{
			m_OrbsCheckTimer -= Time.deltaTime;

			if(m_OrbsCheckTimer <= 0)
			{
				m_OrbsCheckTimer = ORBS_CHECK_TIME;
				ValidateSpawnedOrbs();

				while(m_SpawnedOrbs.Count < m_MinOrbs)
				{
					SpawnOrb(UnityEngine.Random.value <= 0.25f);
				}
			}
		}
	}

	/// <summary>
	/// Called by spawned orb when it has reached destroyed
	/// </summary>
	public void OnOrbDestroyed(CollectorOrb i_Orb)
	{
		// Top up at once instead of waiting for the periodic check.
		m_SpawnedOrbs.Remove(i_Orb);

		if(OnlineManager.IsModifiable)
		{
			while (m_SpawnedOrbs.Count < m_MinOrbs)
			{
				SpawnOrb(UnityEngine.Random.value <= 0.25f);
			}
		}
	}

	/// <summary>
	/// Called by a player when thrower orb has reached inside tube
	/// </summary>
	public void OnOrbInTube(int i_ZonePlayerID, int i_OrbValue, bool i_IsSmall, bool i_IsGolden)
	{
		// Relies on a PlayerCollectorScore with this ID having registered itself first.
		GetCollectorScoreByID(i_ZonePlayerID).OnOrbInTube(i_ZonePlayerID, i_OrbValue, i_IsSmall, i_IsGolden, false);
	}

	public void SpawnOrb(bool i_Big = false)
	{
		if (!OnlineManager.IsModifiable)
			return;

		GameObject SelectedPrefab = null;
		// The first orb (empty list) is never golden; otherwise m_GoldenChance 0.1 gives roughly
		// one golden in ten.
		bool IsGolden = m_SpawnedOrbs.Count != 0 && UnityEngine.Random.value <= m_GoldenChance;

		if (i_Big)
		{
			SelectedPrefab = IsGolden ? m_BigGoldenOrbPrefab : m_BigOrbPrefab;
		}
		else
		{
			SelectedPrefab = IsGolden ? m_SmallGoldenOrbPrefab : m_SmallOrbPrefab;
		}

		Vector3 Spawnpoint = UnityEngine.Random.insideUnitSphere * m_SpawnRadius;
		// Height is replaced with 1.5–3 so orbs appear above the floor.
		Spawnpoint.y = UnityEngine.Random.Range(1.5f, 3f);

		GameObject SpawnedObject = null;
		if (OnlineManager.IsConnected)
		{
			// The networked prefab is looked up by "Collector/" plus the prefab's name, so names
			// must match.
			SpawnedObject = JALVIBEX.Spawner.Spawn("Collector/" + SelectedPrefab.name, Spawnpoint, new Quaternion(), null);
		}
		else
		{
			SpawnedObject = Instantiate(SelectedPrefab, Spawnpoint, new Quaternion());
		}

		m_SpawnedOrbs.Add(SpawnedObject.GetComponent<CollectorOrb>());
		m_OrbsCheckTimer = ORBS_CHECK_TIME;
	}

	private void ValidateSpawnedOrbs()
	{
		for(int i = 0; i < m_SpawnedOrbs.Count; ++i)
		{
			if(m_SpawnedOrbs[i] == null)
			{
				m_SpawnedOrbs.RemoveAt(i);
				--i;
			}
		}
	}

	public void SetRingRotation(float i_MaxSpeed, float i_Acceleration = -1f)
	{
		// When connected, only the master sends the rotation; other clients' calls do nothing.
		if (OnlineManager.IsConnected)
		{
			if (OnlineManager.IsMaster)
			{
				m_RingRotation.RemoteSetRotation(i_MaxSpeed, i_Acceleration);
			}
		}
		else
		{
			m_RingRotation.SetRotation(i_MaxSpeed, i_Acceleration);
		}
	}

	/// <summary>
	/// Called by CollectorScore when registered
	/// </summary>
	public void RegisterCollectorScore(PlayerCollectorScore i_Score)
	{
		m_CollectorScores.Add(i_Score);
	}

	private PlayerCollectorScore GetCollectorScoreByID(int i_PlayerID)
	{
		for(int i = 0; i < m_CollectorScores.Count; ++i)
		{
			if(m_CollectorScores[i].PlayerID == i_PlayerID)
			{
				return m_CollectorScores[i];
			}
		}

		return null;
	}

	protected override void OnPlayersCreated()
	{
		base.OnPlayersCreated();
		IgnoreBaseCollision();
	}

	public void IgnoreBaseCollision()
	{
		// The cache filled here is what GetSpawnPointByID and OnPlayerDeath read.
		m_CollectorSPs = FindObjectsOfType<CollectorSpawnPoint>();
		List<InGamePlayerInfo> InGamePlayers = PlayerManager.InGamePlayers;

		foreach (var info in InGamePlayers)
		{
			info.m_Player.m_OnDeath += OnPlayerDeath;

			//Ignore collision for players relative to base colliders
			foreach (var spawnPoint in m_CollectorSPs)
			{
				Physics.IgnoreCollision(spawnPoint.BaseActiveCollider, info.m_Player.FeetCollider);
				Physics.IgnoreCollision(spawnPoint.BaseInactiveCollider, info.m_Player.FeetCollider);	
			}
		}
	}

	private void OnPlayerDeath(int i_PlayerID)
	{
		// Assumes both the player and a spawn point with matching PlayerID exist.
		PlayerManager.GetPlayerByID(i_PlayerID).UpdateStartPosition(GetSpawnPointByID(i_PlayerID).Position);
	}
}
