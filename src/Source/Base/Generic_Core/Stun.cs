/*
 * Tracks a networked character's stun state. OnStunStart checks eligibility, then calls StartStun
 * directly when offline or sends it as an RPC to all clients when online. StartStun sets the
 * animator, spawns the dizzy FX and starts the countdown. Only the owner runs the countdown in
 * Update, and at zero it calls OnStunEnd, which runs EndStun locally or by RPC. EndStun starts
 * ResetStun, which restores the legs layer, fires the callback and clears m_IsStunned. Death stops
 * coroutines and forces an immediate end.
 */
using UnityEngine;

using JALVIBEX;
using JALVIBEX.Input;
using System.Collections;
using Photon.Pun;

[Group("Gameplay", int.MaxValue, int.MaxValue, 1f, 1f, 1f)]
public class Stun : MonoBehaviourPun
{
	private const float INPUT_STUN_REMOVE = 0.05f;

	private const float STUN_TIME = 1.75f;

	private const float STUN_OUT_TIME = 0.5f;

	private const float DOT_VELOCITY_POSITION = 0.4f;

	private const float RECOIL_BUFFER_TIME = 1f;

	private readonly int LEGS_LAYER = 1;

	private readonly int STUN_TRIGGER_KEY = Animator.StringToHash("Stun");

	private readonly int IS_STUNNED_BOOL_KEY = Animator.StringToHash("IsStunned");

	private const string TAG_DOT_CHECK = "Ball";

	private const string REMOTE_START_STUN = "StartStun";

	private const string REMOTE_END_STUN = "EndStun";

	private bool m_UseAlternativeLegsLayer;

	private bool m_IsStunned;

	private bool m_IsInvulnerable;

	private bool m_IsDashing;

	private int m_PlayerID;

	private int m_ControllerID;

	private float m_StunTimer;

	private float m_StunRecoilTimer;

	private Animator m_Animator;

	private Rigidbody m_Rigidbody;

	private BaseBoneReferences m_BoneReferences;

	private System.Action<bool, int> m_OnStun;

	private GameObject m_StunFX;

	public bool IsStunned => m_IsStunned;

	/// <summary>
	/// Stays false through the whole stun, including ResetStun's 0.5 s fade-out, and for the 1 s
	/// recoil buffer after the timer runs out.
	/// </summary>
	public bool CanBeStun => !m_IsStunned && !m_IsInvulnerable && m_StunRecoilTimer <= 0f;

	private void Awake()
	{
		Player player = GetComponent<JALVIBEX.Player>();
		player.m_OnDeath += OnDeath;
		player.m_OnInvulnerable += OnInvulnerable;
		this.GetComponent<Dash>().m_OnDash += OnDash;
		this.m_Animator = this.GetComponent<Animator>();
		this.m_Rigidbody = this.GetComponent<Rigidbody>();
		this.m_BoneReferences = this.GetComponent<BaseBoneReferences>();
	}

	// Update is called once per frame
	private void Update()
	{
		// Online, only the owning client counts down and ends the stun, so only one EndStun RPC is
		// sent.
		if (OnlineManager.IsConnected && !photonView.IsMine)
		{
			return;
		}

		if (m_StunTimer > 0f)
		{
			// Each action press removes 0.05 s on top of frame time. From 1.75 s, ten presses cut
			// about 0.5 s, so the stun ends near 1.25 s.
			if (InputHelper.GetActionDown(m_ControllerID))
			{
				m_StunTimer -= INPUT_STUN_REMOVE;
			}
			m_StunTimer -= Time.deltaTime;
			if (m_StunTimer <= 0f)
			{
				m_StunRecoilTimer = RECOIL_BUFFER_TIME;
				OnStunEnd();
			}
		}
		if (m_StunRecoilTimer > 0f)
		{
			m_StunRecoilTimer -= Time.deltaTime;
		}
	}

	private void OnCollisionEnter(Collision i_Collision)
	{
	}

	public void OnStunStart(int i_PlayerID = -1, Vector3 i_ImpactDirection = default(Vector3), bool i_ForceMine = false, bool i_StayInLoop = false)
	{
		if (OnlineManager.IsConnected)
		{
			if (photonView.IsMine || i_ForceMine)
			{
				// A stay-in-loop stun skips the CanBeStun check so it can re-apply over an
				// existing stun.
				if (!this.CanBeStun && !i_StayInLoop)
				{
					return;
				}
				photonView.RPC(REMOTE_START_STUN, RpcTarget.All, new object[]
				{
					i_PlayerID,
					i_ImpactDirection,
					i_StayInLoop
				});
			}
		}
		else
		{
			if (!this.CanBeStun && !i_StayInLoop)
			{
				return;
			}

			StartStun(i_PlayerID, i_ImpactDirection, i_StayInLoop);
		}
	}

	[PunRPC]
	private void StartStun(int i_PlayerID = -1, Vector3 i_ImpactDirection = default(Vector3), bool i_StayInLoop = false)
	{
		if (!i_StayInLoop)
		{
			// Each receiving client checks again here, and this check also rejects a dashing
			// character, which CanBeStun does not.
			if (m_IsStunned || m_IsInvulnerable || m_IsDashing)
			{
				return;
			}
		}
		m_IsStunned = true;
		if (m_Animator != null)
		{
			m_Animator.SetLayerWeight(LEGS_LAYER, 0f);
			m_Animator.SetTrigger(STUN_TRIGGER_KEY);
			m_Animator.SetBool(IS_STUNNED_BOOL_KEY, true);
		}

		if (!i_StayInLoop)
		{
			if (m_BoneReferences != null)
			{
				m_StunFX = Singleton<FXManager>.Instance.Spawn("fxPlayer_Dizzy", m_BoneReferences);
			}
			m_StunTimer = STUN_TIME;
		}
		else {
			// A negative timer is never counted down by Update, so this stun lasts until OnStunEnd
			// is called. In this class, only OnDeath does that.
			m_StunTimer = -1f;
		}

		if (m_OnStun != null)
		{
			m_OnStun(true, i_PlayerID);
		}
		// Waits one frame, then turns the character to face against the horizontal impact. An
		// impact of (1, 0.5, 0) gives forward (-1, 0, 0). A zero vector leaves the rotation alone.
		StartCoroutine(PivotStunSource(i_ImpactDirection));
	}

	private IEnumerator PivotStunSource(Vector3 i_ImpactDirection)
	{

		yield return ProjectUtils.WaitFrame;

		if (i_ImpactDirection != default(Vector3))
		{
			Vector3 direction = i_ImpactDirection;
			direction.y = 0f;
			transform.forward = -direction;
		}

		yield break;
	}

	private void OnStunEnd(bool i_ResetCoroutine = true, bool i_Callback = true)
	{
		if (OnlineManager.IsConnected)
		{
			if (photonView.IsMine)
			{
				photonView.RPC(REMOTE_END_STUN, RpcTarget.All, new object[]
				{
					i_ResetCoroutine,
					i_Callback
				});
			}
		}
		else
		{
			EndStun(i_ResetCoroutine, i_Callback);
		}
	}

	[PunRPC]
	private void EndStun(bool i_ResetCoroutine = true, bool i_Callback = true)
	{
		m_StunTimer = 0f;
		m_Animator.SetBool(IS_STUNNED_BOOL_KEY, false);
		// With no reset flag the delay is 0, so cleanup runs on the next frame instead of after
		// 0.5 s.
		StartCoroutine(ResetStun(i_ResetCoroutine ? STUN_OUT_TIME : 0f, i_Callback));
	}

	private IEnumerator ResetStun(float i_Time, bool i_Callback)
	{
		yield return new WaitForSeconds(i_Time);

		DespawnFX();

		if (!m_UseAlternativeLegsLayer)
		{
			m_Animator.SetLayerWeight(LEGS_LAYER, 1f);
		}
		
		if (i_Callback && m_OnStun != null)
		{
			m_OnStun(false, -1);
		}
		// Cleared last, so CanBeStun stays false until the fade-out and callback are done.
		m_IsStunned = false;
	}

	private void DespawnFX()
	{
		if (m_StunFX != null)
		{
			Singleton<FXManager>.Instance.Despawn(m_StunFX, -1f);
			m_StunFX = null;
		}
	}

	public void Setup(int i_PlayerID, int i_ControllerID, bool i_UseAlternativeLegsLayer)
	{
		m_PlayerID = i_PlayerID;
		m_ControllerID = i_ControllerID;
		m_UseAlternativeLegsLayer = i_UseAlternativeLegsLayer;
	}

	public void RegisterOnStun(System.Action<bool, int> i_OnStun)
	{
		m_OnStun += i_OnStun;
	}

	public void UnregisterOnStun(System.Action<bool, int> i_OnStun)
	{
		m_OnStun -= i_OnStun;
	}

	private void OnDash(bool i_Dash)
	{
		m_IsDashing = i_Dash;
	}

	private void OnDeath(int i_PlayerID)
	{
		m_StunRecoilTimer = 0f;
		// Stays true until OnInvulnerable reports false.
		m_IsInvulnerable = true;
		// Stops any pending ResetStun before a zero-delay one replaces it. The end callback fires
		// only if the character was stunned.
		StopAllCoroutines();
		OnStunEnd(false, m_IsStunned);
		DespawnFX();
	}

	private void OnInvulnerable(bool i_IsInvulnerable)
	{
		if (!i_IsInvulnerable)
		{
			m_IsInvulnerable = false;
		}
	}
}
