/*
 * Runs a snowball level. It spawns a batch of balls at game start and at each new round, and it
 * queues a replacement one second after a ball is destroyed. It tracks live balls for
 * GetRandomBall. Each spawn picks a box zone that differs from the last one when possible. When
 * rounds are on, round over removes every ball and blocks spawning until the next round starts.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SnowballLevelManager : LevelManager {
	private const float SPAWN_DELAY = 1f;

	[SerializeField] private GameObject m_SnowballPrefab;
	[SerializeField] private Collider[] m_SpawnZones;

	/// <summary>
	/// Index of the last zone used, so two spawns in a row avoid the same zone; -1 before the first
	/// spawn.
	/// </summary>
	private int m_PreviousSpawnZone = -1;
	private List<Snowball> m_Snowballs = new();
	
	/// <summary>
	/// True from round over until the next round starts; it blocks both respawn queuing and
	/// SpawnBall.
	/// </summary>
	private bool m_NewRoundTransition;
	private Coroutine m_SpawnNewCoroutine;

	public static new SnowballLevelManager Instance => m_Instance as SnowballLevelManager;
	public Snowball GetRandomBall {
		get {
			// Filled from the scene when empty; only balls reporting IsAvailable are candidates.
			if (m_Snowballs.Count == 0) {
				m_Snowballs.AddRange(FindObjectsOfType<Snowball>());
			}
			return m_Snowballs.Where(ball => ball.IsAvailable).ToList().Random();
		}
	}

	protected override void Start() {
		base.Start();
		AchievementProcess.SetCurrent(AchievementID.Snowfight_500Hits);

		if (GameManager.Exists()) {
			GameManager.Instance.RegisterOnGameStart(OnGameStart);
		} else {
			OnGameStart();
		}
		// Round events are subscribed only when rounds are on; OnDestroy removes them regardless,
		// and removing a handler that was never added has no effect.
		if(SettingsManager.HasRounds) {
			SettingsManager.m_OnRoundOver += OnRoundOver;
			SettingsManager.m_OnNewRoundStart += OnNewRoundStart;
		}
	}

	protected override void OnDestroy() {
		base.OnDestroy();
		SettingsManager.m_OnRoundOver -= OnRoundOver;
		SettingsManager.m_OnNewRoundStart -= OnNewRoundStart;
		if (GameManager.Exists()) {
			GameManager.Instance.UnregisterOnGameStart(OnGameStart);
		}
	}

	/// <summary>
	/// Returns true when the ball hits a dead player, or a living player other than the one it is
	/// assigned to, while it has an assignment. Only that second case sets i_ReceiveID to the hit
	/// player. A non-player hit returns false with -1.
	/// </summary>
	public bool OnBallCollided(Snowball i_Ball, GameObject i_CollidedGO, out int i_ReceiveID) {
		bool shouldDestroy = false;
		i_ReceiveID = -1;
		var potentialPlayer = i_CollidedGO.GetComponent<JALVIBEX.Player>();
		if(potentialPlayer != null) {
			if(!potentialPlayer.IsAlive) {
				shouldDestroy = true;
			} else {
				int assignedID = i_Ball.AssignedPlayerID;
				if(assignedID != -1 && potentialPlayer.PlayerID != assignedID) {
					i_ReceiveID = potentialPlayer.PlayerID;
					shouldDestroy = true;
				}
			}
		}

		return shouldDestroy;
	}

	public void DestroyBall(Snowball i_Ball) {
		// Handles only tracking and respawn: the ball leaves the list and a replacement is queued,
		// unless the ball is not meant to respawn or a round is ending.
		if(i_Ball.SpawnNew && !m_NewRoundTransition) {
			m_Snowballs.Remove(i_Ball);
			StartCoroutine(DelaySpawn());
		}
	}

	private IEnumerator DelaySpawn() {
		yield return new WaitForSeconds(SPAWN_DELAY);
		SpawnBall();
	}

	private void SpawnBall() {
		if(!OnlineManager.IsModifiable) {
			return;
		}

		if(m_NewRoundTransition) {
			return;
		}

		int rand = Random.Range(0, m_SpawnZones.Length);
		// A repeat of the last zone shifts to a neighbour. With three zones and a previous zone of
		// 2, a roll of 2 becomes 1, and when the previous zone was 0, a roll of 0 becomes 1.
		if(m_PreviousSpawnZone == rand && m_SpawnZones.Length > 1) {
			rand = rand == 0 ? rand + 1 : rand - 1;
		}

		m_PreviousSpawnZone = rand;

		Vector3 randPos = GetRandomPointInsideCollider(m_SpawnZones[rand]);

		// Height is fixed regardless of the zone's own height.
		randPos.y = 0.5f;
		GameObject ball = null;
		if(OnlineManager.IsConnected) {
			ball = JALVIBEX.Spawner.Spawn("Snowball/SnowBall", randPos, default);
		} else {
			ball = Instantiate(m_SnowballPrefab, randPos, Quaternion.identity);
		}

		m_Snowballs.Add(ball.GetComponent<Snowball>());
	}

	private Vector3 GetRandomPointInsideCollider(Collider i_Collider) {
		Vector3 center = i_Collider.transform.position;
		// Only box colliders get an offset, up to half their scaled size along the transform's
		// right and forward axes (size.x 10 at scale 2 gives a range of -10 to 10). Other shapes
		// return the transform position.
		if(i_Collider is BoxCollider) {
			BoxCollider boxCollider = i_Collider as BoxCollider;
			float sizeX = boxCollider.size.x * i_Collider.transform.lossyScale.x * 0.5f;
			float sizeZ = boxCollider.size.z * i_Collider.transform.lossyScale.z * 0.5f;


			center += i_Collider.transform.right * Random.Range(-sizeX, sizeX);
			center += i_Collider.transform.forward * Random.Range(-sizeZ, sizeZ);
		}

		return center;
	}

	private void OnRoundOver() {
		// Stopping all coroutines cancels pending respawns and any running batch spawn before
		// every ball is force-destroyed.
		StopAllCoroutines();
		m_NewRoundTransition = true;
		Snowball[] snowballs = FindObjectsOfType<Snowball>();
		for(int a = 0; a < snowballs.Length; a++) {
			if(snowballs[a] != null) {
				snowballs[a].ForceDestroy();
			}
		}
		m_Snowballs.Clear();
	}

	private void OnNewRoundStart() {
		m_NewRoundTransition = false;
		if(m_SpawnNewCoroutine != null) {
			StopCoroutine(m_SpawnNewCoroutine);
		}
		m_SpawnNewCoroutine = StartCoroutine(DelaySpawnNew());
	}

	private IEnumerator DelaySpawnNew() {
		yield return new WaitForSeconds(0.85f);

		int numberOfPlayers = PlayerManager.TotalPlayers - 1;
		// At least four balls: 3 players give 2, which clamps up to 4, while 8 players give 7
		// balls.
		numberOfPlayers = Mathf.Clamp(numberOfPlayers, 4, numberOfPlayers);
		for(int a = 0; a < numberOfPlayers; a++) {
			SpawnBall();
		}

		m_SpawnNewCoroutine = null;
	}

	private void OnGameStart() {
		StartCoroutine(DelaySpawnNew());
	}
}
