/*
 * A networked dodgeball that burns down a random fuse, fires animator triggers as the fuse passes
 * set thresholds, and explodes at zero, when it falls below y = -2, or when Explode is called.
 * Collisions and blow updates record the last player to touch it and the last toucher for each
 * team. Ground contact or stopping clears the last player once a short touch delay has run out.
 * Online, only the owning client counts down and starts destruction: it streams the timer through
 * OnPhotonSerializeView and calls DestroyBall on every client by RPC, while offline everything
 * runs locally.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Photon.Pun;
using static DodgeballLevelManager;

public class Dodgeball : GenericBall, IStuckable
{
    public const float EXPLOSION_AOE = 4f;

    /// <summary>
    /// Bounds for the fuse that Awake draws with Random.Range when no timer has been set.
    /// </summary>
    private const float MIN_BLOW_TIME = 6f;
    private const float MAX_BLOW_TIME = 12f;

    private const float TOUCHED_TIME_DELAY = 0.1f;

    private const float EXPLOSION_ANIM_MAX_SPEED = 3f;
    /// <summary>
    /// Fuse value the timer is clamped to while stuck or after hitting a stunned player; it sits
    /// just above the Imminent threshold of 2, so that trigger fires only once the timer actually
    /// drops below 2.
    /// </summary>
    private const float STUN_BLOW_TIME_FORCED = 2.001f;

    private const float STUCK_TIMER_MULTIPLIER = 2f;

    private const float CHAINED_EXPLOSION_DELAY = 0.5f;

    private const string IMMINENT_LAST_STATE = "Dodgeball_ExplosionImminent_Last";

    private const float ENABLE_COLLIDER_DELAY = 0.2f;

    private const string REMOTE_DESTROY_BALL = "DestroyBall";

    /// <summary>
    /// Descending thresholds that pair with ANIMATION_HASHES by index: Sequence below 6, Imminent
    /// below 2, Explosion below 0.
    /// </summary>
    private readonly float[] TIME_BLOW_UP_ANIMATION = new float[] { 6f, 2f, 0.0f };
    private readonly int[] ANIMATION_HASHES = new int[] { Animator.StringToHash("Sequence"), Animator.StringToHash("Imminent"), Animator.StringToHash("Explosion") };

    private bool m_TouchedGroundOnce;

    private bool m_FirstFrame = true;
    private bool m_IsStuck = false;
    private bool m_HasExploded = false;

    private float m_PreviousBlowUpTimer = -1f;
    private float m_BlowUpTimer = -1f;
    private float m_TouchedTimer = 0f;

    private int m_LastPlayerID = -1;
    /// <summary>
    /// Indexed by (int)TeamID; a slot holding -1 means no player of that team has touched the ball.
    /// </summary>
    private int[] m_LastPlayerTeam = new int[2];

    private Animator m_Animator;

    private HomingGuidance m_HomingGuidance;

    public bool IsPickable
    {
        get { return true; }
    }

    public bool IsAvailable(TeamID i_TeamID)
    {
        // Blue needs the ball on the x <= 0 side and any other team needs x >= 0, so a ball at
        // exactly x = 0 counts for both; a kinematic body is never available.
        return ((i_TeamID == TeamID.Blue) ? transform.position.x <= 0f : transform.position.x >= 0f)
             && !m_Rigidbody.isKinematic;
    }

    public int GetLastPlayerForTeam(TeamID i_Team)
    {
        if (i_Team == TeamID.NONE)
            return -1;
        return m_LastPlayerTeam[(int)i_Team];
    }

    public bool IsNeutral
    {
        get { return m_LastPlayerID == -1; }
    }

    public bool IsMine
    {
        get { return photonView.IsMine; }
    }

    /// <summary>
    /// While the touch timer is still positive, a ground contact in the same moment as a touch
    /// cannot erase the toucher.
    /// </summary>
    private bool CanReset
    {
        get { return m_TouchedTimer <= 0f; }
    }

    private bool CanUpdate
    {
        // True offline, or for the owning client online.
        get { return !OnlineManager.IsConnected || photonView.IsMine; }
    }

    protected override void Awake()
    {
        base.Awake();

        m_Animator = GetComponent<Animator>();

        AddBlowForce blowForceComponent = GetComponent<AddBlowForce>();
        blowForceComponent.RegisterOnObjectStopped(OnBallStopped);
        blowForceComponent.RegisterOnBlowUpdate(OnBlowUpdate);

        m_HomingGuidance = GetComponent<HomingGuidance>();
        if (m_HomingGuidance != null)
        {
            m_HomingGuidance.enabled = false;
        }

        // The random fuse is drawn only if the timer is still at its default of -1.
        if (m_BlowUpTimer <= 0f)
            m_BlowUpTimer = Random.Range(MIN_BLOW_TIME, MAX_BLOW_TIME);

        for (int i = 0; i < m_LastPlayerTeam.Length; ++i)
        {
            m_LastPlayerTeam[i] = -1;
        }

        // We don't want the dodgeball to hit a player right after the shoot
        m_Collider.enabled = false;
    }

    private void Start()
    {
        if (DodgeballLevelManager.Exists())
        {
            DodgeballLevelManager.Instance.RegisterBall(this);
        }

        // Pairs with the collider being disabled in Awake; the collider comes back after 0.2 s.
        StartCoroutine(EnableCollider());
    }

    private void Update()
    {
        if (!CanReset)
        {
            m_TouchedTimer -= Time.deltaTime;
        }

        // Only the authoritative instance destroys a ball that fell out of the arena.
        if (transform.position.y < -2.0f && CanUpdate)
        {
            Explode(true);
            return;
        }

        CheckBlowUp();
    }

    private void OnCollisionEnter(Collision i_Other)
    {
        CheckGroundTouched(i_Other.gameObject);
        CheckPlayerTouched(i_Other.gameObject);
    }

    private void OnCollisionStay(Collision i_Other)
    {
        if (!IsNeutral)
            CheckGroundTouched(i_Other.gameObject);
    }

    private void OnDestroy()
    {
        if (DodgeballLevelManager.Exists())
        {
            DodgeballLevelManager.Instance.UnregisterBall(this);
        }
    }
    
    public void SetBlowTimer(float i_BlowTimer)
    {
        m_BlowUpTimer = i_BlowTimer;
    }

    private void Reset()
    {
        if (CanReset)
            m_LastPlayerID = -1;
    }

    private void SetInfo(int i_PlayerID)
    {
        if (i_PlayerID != -1)
        {
            m_TouchedTimer = TOUCHED_TIME_DELAY;

            m_LastPlayerID = i_PlayerID;

            var teamID = TeamLevelManager.Instance.GetTeamID(i_PlayerID);
            if (teamID != TeamID.NONE)
                m_LastPlayerTeam[(int)teamID] = i_PlayerID;
        }
    }

    private IEnumerator EnableCollider()
    {
        yield return new WaitForSeconds(ENABLE_COLLIDER_DELAY);

        m_Collider.enabled = true;
    }

    private void CheckBlowUp()
    {
        if (m_HasExploded)
            return;

        // Remote copies get their previous value from OnPhotonSerializeView instead, so threshold
        // crossings are detected between received values.
        if (CanUpdate)
            m_PreviousBlowUpTimer = m_BlowUpTimer;

        // Being stuck makes the fuse run at double speed down to 2.001 and then hold, for example
        // 5 - 0.02 * 2 = 4.96 per 0.02 s frame; unlike the normal branch, this one also runs on
        // remote copies.
        if (m_IsStuck && m_BlowUpTimer > STUN_BLOW_TIME_FORCED)
        {
            m_BlowUpTimer -= Time.deltaTime * STUCK_TIMER_MULTIPLIER;

            if (m_BlowUpTimer < STUN_BLOW_TIME_FORCED)
                m_BlowUpTimer = STUN_BLOW_TIME_FORCED;
        }
        else if (CanUpdate)
        {
            m_BlowUpTimer -= Time.deltaTime;
        }

        for (int i = 0; i < TIME_BLOW_UP_ANIMATION.Length; ++i)
        {
            if (m_BlowUpTimer < TIME_BLOW_UP_ANIMATION[i])
            {
                // A trigger fires on the frame its threshold is crossed; on the first frame
                // Sequence also fires if the fuse already starts below 6, for example a fuse of 5
                // whose previous value is also 5.
                if (m_PreviousBlowUpTimer >= TIME_BLOW_UP_ANIMATION[i] || (i == 0 && m_FirstFrame))
                {
                    m_Animator.SetTrigger(ANIMATION_HASHES[i]);
                }
            }
        }

        if (m_BlowUpTimer <= 0.0f)
        {
            Explode(true);
        }

        m_FirstFrame = false;
    }

    public void Explode(bool i_CheckExplosion = true, bool i_AddDelay = false)
    {
        if (m_HasExploded)
        {
            return;
        }

        // Without a delay the explosion is immediate; with a delay it is chained, and the chain
        // happens only if more than 0.5 s of fuse remain, otherwise the normal countdown finishes
        // the ball.
        if (!i_AddDelay)
        {
            if (OnlineManager.IsConnected)
            {
                if (photonView.IsMine)
                    photonView.RPC(REMOTE_DESTROY_BALL, RpcTarget.All, true);
            }
            else
            {
                DestroyBall(true);
            }
        }
        else if (m_BlowUpTimer > CHAINED_EXPLOSION_DELAY)
        {
            if (OnlineManager.IsConnected)
            {
                if (photonView.IsMine)
                    StartCoroutine(DelayExplode(i_CheckExplosion));
            }
            else
            {
                StartCoroutine(DelayExplode(i_CheckExplosion));
            }
        }
    }

    private IEnumerator DelayExplode(bool i_CheckExplosion = true)
    {
        // A fuse of 0.6 keeps the countdown from reaching zero during the 0.5 s wait, leaving
        // about 0.1 when DestroyBall runs, and the value reaches remote copies through
        // serialization.
        m_BlowUpTimer = CHAINED_EXPLOSION_DELAY + TOUCHED_TIME_DELAY;
        
        // Jumps straight to the last imminent animation state with no blend.
        m_Animator.CrossFade(IMMINENT_LAST_STATE, 0f, 0, 0f);

        yield return new WaitForSeconds(CHAINED_EXPLOSION_DELAY);

        if (OnlineManager.IsConnected)
            photonView.RPC(REMOTE_DESTROY_BALL, RpcTarget.All, i_CheckExplosion);
        else
            DestroyBall(i_CheckExplosion);
    }

    [PunRPC]
    private void DestroyBall(bool i_CheckExplosion = true)
    {
        // Because of this guard, repeated RPCs or local calls after the first explosion do
        // nothing.
        if (m_HasExploded)
            return;

        m_HasExploded = true;

        WwiseManager.Play(SoundID.bomb_explosion, gameObject);

        Singleton<FXManager>.Instance.Spawn("fxDodgeballExplosion", transform.position, default(Quaternion));

        m_Collider.enabled = false;

        if (i_CheckExplosion && DodgeballLevelManager.Exists())
        {
            DodgeballLevelManager.Instance.OnBallDestroyed(this);
        }

        // Online, only the owner destroys the networked object; other clients just play the
        // effects.
        if (OnlineManager.IsConnected)
        {
            if (photonView.IsMine)
                JALVIBEX.Spawner.Destroy(gameObject);
        }
        else
        {
            JALVIBEX.Spawner.Destroy(gameObject);
        }
    }

    private void CheckGroundTouched(GameObject i_CollidedGO)
    {
        if (ProjectUtils.IsLayerMatching(i_CollidedGO.layer, ProjectUtils.GROUND))
        {
            // Reset clears the last player only after the touch delay has run out.
            if (!IsNeutral)
                Reset();

            // Homing is turned on by the first ground contact only.
            if (!m_TouchedGroundOnce)
            {
                m_TouchedGroundOnce = true;
                if (m_HomingGuidance != null)
                {
                    m_HomingGuidance.enabled = true;
                }
            }
        }
    }

    private void CheckPlayerTouched(GameObject i_CollidedGO)
    {
        if (ProjectUtils.IsLayerMatching(i_CollidedGO.layer, ProjectUtils.ALL_PLAYERS))
        {
            var playerScript = i_CollidedGO.GetComponent<JALVIBEX.Player>();
            if (playerScript != null)
            {
                SetInfo(playerScript.PlayerID);

                // The stun check waits a frame before reading the player's Stun; it can only
                // shorten the fuse, never lengthen it.
                if (m_BlowUpTimer > STUN_BLOW_TIME_FORCED)
                    StartCoroutine(CheckPlayerStun(playerScript.GetComponent<Stun>()));

                // share events
                if (playerScript.GetComponent<PlayerDodgeballScore>() != null)
                {
                    // Passes the touch infos for the touched player's team to the level manager,
                    // only for players that have a PlayerDodgeballScore.
                    DodgeballLevelManager.ProcessTouchInfos(GetTouchInfos(playerScript.TeamID), playerScript);
                }
            }
        }
    }

    private IEnumerator CheckPlayerStun(Stun i_Stun)
    {
        yield return ProjectUtils.WaitFrame;

        if (i_Stun != null && i_Stun.IsStunned)
            m_BlowUpTimer = STUN_BLOW_TIME_FORCED;
    }

    private void OnBallStopped()
    {
        if (!IsNeutral)
            Reset();
    }

    protected override void OnBlowUpdate(int i_PlayerID, Vector3 i_Force, bool i_IsAspireZone, bool i_IsPlayerZone)
    {
        base.OnBlowUpdate(i_PlayerID, i_Force, i_IsAspireZone, i_IsPlayerZone);

        // Blows from an aspire zone do not change the last player.
        if (!i_IsAspireZone)
            SetInfo(i_PlayerID);
    }

    public void Stuck(int i_PlayerID, bool i_IsPlayerMine)
    {
        // Both parameters are ignored; only the stuck flag changes.
        m_IsStuck = true;
    }

    public void Unstuck(int i_PlayerID, bool i_IsPlayerMine)
    {
        m_IsStuck = false;
    }

    public override void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.IsWriting)
        {
            stream.SendNext(m_BlowUpTimer);
        }
        else
        {
            // The old value is kept before it is overwritten, so the remote CheckBlowUp can detect
            // threshold crossings.
            m_PreviousBlowUpTimer = m_BlowUpTimer;
            m_BlowUpTimer = (float)stream.ReceiveNext();
        }
    }
}
