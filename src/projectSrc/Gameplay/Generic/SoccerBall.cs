using UnityEngine;
using System.Collections;
using JALVIBEX.Input;
using TMPro;

public class SoccerBall : GenericBall
{
	public enum BallType
	{
		BeachBall,
		Football,
		Puck,
		Soccer,
		Volleyball,
		Tennisball,
		COUNT,
	}

	public enum SpecialType
	{
		Normal,
		DoublePoints,
		COUNT,
	}

	private const float NEXT_SAVE_CHECK = 0.35f;

	private const float SAVE_DOT_THRESHOLD = 0.75f;

	private const float TOUCH_NEXT_DOT_THRESHOLD = 0.35f;

	private const float BALL_MIN_X_VEL_SAVE = 0.75f;

    private const float DOUBLE_POINTS_CHANCE = 0.5f;




    private const float SPAWN_DELAY = 3f;

	protected const float X2_FEEDBACK_DELAY = 0.05f;

	private const string HOCKEY_SPAWN_FX = "fxHockey_PuckSpawn_Normal";

	private const string HOCKEY_SPAWN_FX_GOLDEN = "fxHockey_PuckSpawn_Golden";

	private const string REMOTE_SETUP = "SetupOnline";

    [SerializeField]
    private GameObject m_NormalFX;

    [SerializeField]
    private GameObject m_GoldFX;

    [SerializeField]
    private GameObject m_ProjectorGO;

    private float m_SaveCheckTimer;

	private int m_LastPlayerID;

	private Coroutine m_SaveCoroutine;

	private SpecialType m_SpecialType;

	private BallType m_BallType;
    
    private bool m_IsInitialDrop = true;


    private RigidbodyHelper m_RigidbodyHelper;

	public bool IsDoublePoints
	{
		get
		{
			return m_SpecialType == SpecialType.DoublePoints;
		}
	}

	public BallType GetBallType => m_BallType;

	protected float SqrDistanceSaveCheck
	{
		get
		{
			if (GameModeManager.CurrentGameMode != GameMode.Soccer)
			{
				return 40f;
			}

			return 5f * 5f;
		}
	}

	protected override float SpawnFXDelay
	{
		get
		{
			return SPAWN_DELAY;
		}
	}

	protected override string SpawnFX
	{
		get
		{
			if (GameModeManager.CurrentGameMode == GameMode.Hockey)
			{
				return null;
			}

			if (m_SpecialType != SpecialType.DoublePoints)
			{
				return "fxSoccer_BallSpawn_Normal_Lava";
			}
			return "fxSoccer_BallSpawn_Golden_Lava";
		}
	}

	protected override float SpawnDelay
	{
		get
		{
			return SPAWN_DELAY;
		}
	}

	protected override void Awake()
	{
		base.Awake();
		PlayerTag playerTag = GetComponent<PlayerTag>();
		if (playerTag != null)
		{
			playerTag.m_OnPlayerTagged += CheckSave;
		}
		CameraHelper.AddTarget(base.transform, 1f, 3f, 2f);

		m_RigidbodyHelper = GetComponent<RigidbodyHelper>();
        if (GameModeManager.CurrentGameMode == GameMode.Hockey)
        {
            m_Rigidbody.constraints |= RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ;
        }

        if (OnlineManager.IsConnected)
		{
			gameObject.AddComponent<SoccerBall_Online>();
		}
    }

    // Update is called once per frame
    private void Update()
    {
        if (m_SaveCheckTimer > 0f)
        {
            m_SaveCheckTimer -= Time.deltaTime;
        }

#if UNITY_EDITOR
        if (UnityEngine.Input.GetKeyDown(KeyCode.A))
        {
            m_Rigidbody.velocity = Vector3.left * 30f;
        }
#endif
    }

    private void OnDestroy()
	{
		if (m_SaveCoroutine != null)
		{
			StopCoroutine(m_SaveCoroutine);
			m_SaveCoroutine = null;
		}
		CameraHelper.RemoveTarget(base.transform, 2f);
	}

    private void OnCollisionEnter(Collision i_Collision)
	{
		if (GameModeManager.CurrentGameMode != GameMode.Hockey)
        {
			return;
		}
        
		if (i_Collision.gameObject.layer == ProjectUtils.GROUND_VALUE)
		{
			if (m_IsInitialDrop)
			{
				WwiseManager.Play(SoundID.airhockey_puck_faceoff, base.gameObject); 
				m_IsInitialDrop = false;
				m_Rigidbody.constraints &= ~RigidbodyConstraints.FreezePositionX;
				m_Rigidbody.constraints &= ~RigidbodyConstraints.FreezePositionZ;
			}
			return;
		}

		if (i_Collision.gameObject.layer == ProjectUtils.OBSTACLE_VALUE && i_Collision.gameObject.tag.Equals(ProjectUtils.BOARD_TAG))
        {
			float min = 50f;
			float max = 250f;
			
			float rtpcValue = JALVIBEXUtils.ClampedScale(i_Collision.relativeVelocity.sqrMagnitude, min, max, 0f, 1f);
            WwiseManager.SetRTPC(RTPCID.AirHockey_Puck_Collision_Force, rtpcValue, uint.MaxValue, base.gameObject);
            WwiseManager.Play(SoundID.airhockey_puck_board, base.gameObject);
            return;
		}

        if (i_Collision.gameObject.layer == ProjectUtils.ENVIRONMENT_VALUE && i_Collision.gameObject.tag.Equals(ProjectUtils.UNTAGGED))
        {
            m_Rigidbody.velocity = i_Collision.GetContact(0).normal * i_Collision.relativeVelocity.magnitude * 0.3f;
            return;
        }
    }

	protected override GameObject Spawn(Vector3 i_SpawnPos, bool i_IsIntroBall = false)
	{
		GameObject go = base.Spawn(i_SpawnPos, i_IsIntroBall);
		if (this.m_NormalFX != null)
		{
			this.m_NormalFX.SetActive(false);
		}
		if (this.m_GoldFX != null)
		{
			this.m_GoldFX.SetActive(false);
		}
		if (this.m_ProjectorGO != null)
		{
			this.m_ProjectorGO.SetActive(false);
		}
		if (i_IsIntroBall && go != null)
		{
			Geyser geyser = go.GetComponent<Geyser>();
			if (geyser != null)
			{
				geyser.LockDirection();
			}
		}
		return go;
	}

	protected override IEnumerator SpawnWithFX(Vector3 i_SpawnPos, bool i_AddDelay, bool i_IntroBall = false)
	{
		bool isHockey = GameModeManager.CurrentGameMode == GameMode.Hockey;
		float spawnFxDelay = this.SpawnFXDelay;
		if (isHockey)
		{
			spawnFxDelay -= 1f;
		}
		this.Spawn(i_SpawnPos, i_IntroBall);
		yield return new WaitForSeconds(spawnFxDelay);
		if (isHockey)
		{
			string spawnFx = (this.m_SpecialType != SpecialType.DoublePoints) ? "fxHockey_PuckSpawn_Normal" : "fxHockey_PuckSpawn_Golden";
			WwiseManager.Play(SoundID.airhockey_frozen_steamy_spawn, gameObject);
			Singleton<FXManager>.Instance.Spawn(spawnFx, i_SpawnPos, default(Quaternion));
			yield return new WaitForSeconds(1f);
		}
		m_Rigidbody.collisionDetectionMode = CollisionDetectionMode.ContinuousSpeculative;
		m_Rigidbody.isKinematic = false;
		m_Renderer.enabled = true;
		m_Collider.enabled = true;
		if (this.m_NormalFX != null)
		{
			this.m_NormalFX.SetActive(this.m_SpecialType == SpecialType.Normal);
		}
		if (this.m_GoldFX != null)
		{
			this.m_GoldFX.SetActive(this.m_SpecialType == SpecialType.DoublePoints);
		}
		if (this.m_ProjectorGO != null)
		{
			this.m_ProjectorGO.SetActive(true);
		}
		if (this.m_SpecialType == SpecialType.DoublePoints)
		{
			yield return new WaitForSeconds(X2_FEEDBACK_DELAY);
			TextController.CreateBall2X<TextMeshPro>(base.transform.position).transform.SetParent(base.transform);
		}
		yield break;
	}

	public void SetSpecialType(int i_BallIndex, SpecialType i_SpecialType)
	{
		m_BallType = (BallType)i_BallIndex;
		m_SpecialType = i_SpecialType;
		m_Renderer.sharedMaterial = SoccerLevelManager.Instance.GetBallMaterial(i_BallIndex, i_SpecialType);
	}

	protected override void OnBlowUpdate(int i_PlayerID, Vector3 i_Force, bool i_IsAspireZone, bool i_IsPlayerZone)
	{
		base.OnBlowUpdate(i_PlayerID, i_Force, i_IsAspireZone, i_IsPlayerZone);
		if (!i_IsAspireZone)
		{
			CheckSave(i_PlayerID, true, true);
		}
	}

	private void CheckSave(int i_PlayerID, bool i_IsPlayer, bool i_IsForceZone)
	{
		if (m_SaveCheckTimer > 0f)
		{
			return;
		}

		if (Mathf.Abs(m_Rigidbody.velocity.x) >= BALL_MIN_X_VEL_SAVE)
		{
			TeamID teamID = TeamLevelManager.Instance.GetTeamID(i_PlayerID);
			bool ballGoingInNet = IsBallGoingInNet(i_PlayerID, teamID);

			if (ballGoingInNet)
			{
				if (m_SaveCoroutine != null)
				{
					StopCoroutine(m_SaveCoroutine);
				}

				m_SaveCoroutine = StartCoroutine(CheckNewVelocity(i_PlayerID, teamID));
			}
		}
		if (i_IsForceZone)
		{
			m_LastPlayerID = i_PlayerID;
		}
	}

	private void OnSave(int i_PlayerID)
	{
		m_SaveCheckTimer = NEXT_SAVE_CHECK;
		(PlayerManager.GetPlayerGameScoreByID(i_PlayerID) as PlayerSoccerScore).OnSave();
	}

	private bool IsBallGoingInNet(int i_PlayerID, TeamID i_TeamID)
	{
		Vector3 guardingNetLinePosition = SoccerLevelManager.Instance.GetGuardingNetLinePosition(i_TeamID);
		if (Mathf.Abs(m_Rigidbody.velocity.x) >= BALL_MIN_X_VEL_SAVE && PlayerManager.GetPlayerByID(i_PlayerID) != null && CheckBallNetDot(guardingNetLinePosition, false) >= SAVE_DOT_THRESHOLD)
		{
			return true;
		}
		return false;

	}

	private float CheckBallNetDot(Vector3 i_TargetPos, bool i_CheckCurrentVel = true)
	{
		Vector3 toTarget = i_TargetPos - base.transform.position;
		if (toTarget.sqrMagnitude <= SqrDistanceSaveCheck)
		{
			Vector3 direction = (!i_CheckCurrentVel) ? m_RigidbodyHelper.PreviousVelocity.normalized : m_Rigidbody.velocity.normalized;
			direction.y = 0f;
			direction = direction.normalized;
			return Vector3.Dot(direction, new Vector3(toTarget.x, 0f, toTarget.z).normalized);
		}
		return 0f;
	}

	private IEnumerator CheckNewVelocity(int i_PlayerID, TeamID i_TeamID)
	{
		for (int i = 0; i < 4; i++)
		{
			yield return ProjectUtils.WaitFixedUpdate;
		}
		Transform guardingNet = SoccerLevelManager.Instance.GetGuardingNet(i_TeamID);
		if (CheckBallNetDot(guardingNet.position, false) >= TOUCH_NEXT_DOT_THRESHOLD)
		{
			m_SaveCoroutine = null;
		}
		else
		{
			OnSave(i_PlayerID);
			m_SaveCoroutine = null;
		}
		yield break;
	}

	public void RemoteSpawn(int i_BallIndex, int i_SpecialType, Vector3 i_Pos, bool i_IsInitial)
	{
		base.GetComponent<SoccerBall_Online>().RemoteSpawn(i_BallIndex, i_SpecialType, i_Pos, i_IsInitial);
	}
}
