/*
 * Base score component attached to each player. In Start it copies the player's ID, color scheme
 * and team, subscribes to death, ground-contact and stun events, works out whether the player is
 * locally owned, and registers itself on the player. It remembers who last pushed the player,
 * keeping opponent and teammate pushes apart, and clears each record with a timer that counts down
 * only while the player is on the ground. Game start and game-over callbacks from GameManager,
 * plus Death, ResetItem and SetItem, are virtual hooks that the per-mode subclasses extend.
 */
using TMPro;
using UnityEngine;

public class PlayerGameScore : MonoBehaviour
{
    /// <summary>
    /// Seconds a teammate push stays recorded, counted only while grounded.
    /// </summary>
    private const float LAST_TEAMMATE_CHECK = 0.5f;

    protected bool m_LastPushWasForceZone;

    protected int m_PlayerID;
    protected int m_ColorScheme;
    protected float m_ItemTimer;
    protected TeamID m_TeamID;

    protected BaseEquipable m_Item;
    private bool m_IsMine;
    private bool m_IsAIMine;

    protected bool m_IsTouchingGround = true;
    protected int m_LastPushingPlayer = -1;
    protected int m_LastTeammatePush = -1;

    private float m_LastOpponentPushTimer;
    private float m_LastTeammatePushTimer;

    /// <summary>
    /// Seconds an opponent push stays recorded, counted only while grounded; subclasses may change
    /// it.
    /// </summary>
    protected virtual float LastOpponentCheck
    {
        get
        {
            return 2.0f;
        }
    }

    private GameObject m_AttachedFX;


    #region Properties

    public bool IsMine
    {
        get { return m_IsMine; }
    }

    public bool IsAIMine
    {
        get { return m_IsAIMine; }
    }


    public int PlayerID
    {
        get { return m_PlayerID; }
    }

    public int ColorScheme
    {
        get { return m_ColorScheme; }
    }

    public int LastPushingPlayer
    {
        get { return m_LastPushingPlayer; }
    }

    public int LastTeammatePush
    {
        get { return m_LastTeammatePush; }
    }

    public TeamID TeamID
    {
        get { return m_TeamID; }
    }

    public BaseEquipable Item
    {
        get { return m_Item; }
    }

    public bool HasItem
    {
        get { return m_Item != null; }
    }

    protected virtual bool StopAnimatorOnPickup
    {
        get { return true; }
    }

    protected virtual SoundID PickUpSound
    {
        get { return SoundID.COUNT; } // Sound set in the class
    }

    #endregion

    protected virtual void Awake()
    {
    }

    protected virtual void Start()
    {
        // Game callbacks are hooked only when a GameManager exists; OnDestroy unhooks them.
        if (Singleton<GameManager>.Exists())
        {
            Singleton<GameManager>.Instance.RegisterOnGameStart(OnGameStart);
            Singleton<GameManager>.Instance.RegisterOnGameOverBefore(OnGameOver);
        }

        JALVIBEX.Player player = GetComponent<JALVIBEX.Player>();

        // ID
        m_PlayerID = player.PlayerID;
        m_ColorScheme = player.ColorScheme;
        m_TeamID = player.TeamID;

        //Event Processing
        player.m_OnDeath += Death;
        player.m_OnTouchGround += OnPlayerTouchGround;

        // Must run after m_PlayerID is set, since UpdateIsMine looks up menu info by that ID.
        UpdateIsMine(player.IsHuman);

        GetComponent<Stun>().RegisterOnStun(OnStun);

        //Register it in the player component
        player.SetPlayerItemComponent(this);
    }

    protected virtual void Update()
    {
        // The timers pause while the player is airborne, so a push stays attributed however long
        // the flight lasts. With the 2 s default, a pushed player who lands is cleared 2 s after
        // landing unless pushed again.
        if (m_IsTouchingGround)
        {
            // The opponent timer counts down only when not connected online; online, the record
            // stays until ResetLastBlower is called, as in Death.
            if (!OnlineManager.IsConnected && m_LastOpponentPushTimer > 0.0f)
            {
                m_LastOpponentPushTimer -= Time.deltaTime;
                if (m_LastOpponentPushTimer <= 0.0f)
                {
                    ResetLastBlower();
                }
            }

            if (m_LastTeammatePushTimer > 0.0f)
            {
                m_LastTeammatePushTimer -= Time.deltaTime;
                if (m_LastTeammatePushTimer <= 0.0f)
                {
                    ResetLastTeammate();
                }
            }
        }
    }

    protected virtual void OnDestroy()
    {
        if (!Singleton<GameManager>.IsDestroyed())
        {
            Singleton<GameManager>.Instance.UnregisterOnGameStart(OnGameStart);
            Singleton<GameManager>.Instance.UnregisterOnGameOverBefore(OnGameOver);
        }
    }

    protected virtual void OnStun(bool i_Stun, int i_PlayerID)
    {
        if (i_Stun)
        {
            ResetItem();
        }
    }

    protected virtual void Death(int i_PlayerID)
    {
        // Deaths outside the in-game state record nothing and keep both the item and the pusher.
        if (Singleton<GameManager>.Exists() && !GameManager.IsInGameState)
        {
            return;
        }

        // In a round-limited mode the death is counted only while the round is still running.
        if (SettingsManager.IsTimeBased || !SettingsManager.RoundOver)
        {
            StatsManager.Instance.AddToStat(PlayerID, StatsManager.StatsType.Death, 1);
        }
        ResetItem();
        ResetLastBlower();
    }

    /// <summary>
    /// Virtual function
    /// </summary>
    public virtual void ResetItem()
    {
    }

    /// <summary>
    /// Replaces the held item; passing null clears it without a sound or a timer update.
    /// </summary>
    public virtual void SetItem(BaseEquipable i_Item)
    {
        //When the player grab a new object, we should destroy the previous FX
        if (m_AttachedFX != null)
        {
            Singleton<JALVIBEX.PoolManager>.Instance.Despawn(m_AttachedFX);
        }

        m_Item = i_Item;
        if (i_Item != null)
        {
            WwiseManager.Play(PickUpSound);
            // Pickup time in seconds since startup, kept for subclasses.
            m_ItemTimer = Time.time;

            if (StopAnimatorOnPickup)
            {
                i_Item.PauseAnimation();
            }
        }
    }

    /// <summary>
    /// Set the last player.
    /// If it's a teammate, it will act different most of the time.
    /// </summary>
    /// <param name="i_LastPlayerID"></param>
    /// <param name="i_IsForceZone"></param>
    public virtual void SetLastPlayer(int i_LastPlayerID, bool i_IsForceZone)
    {
        // In team levels only, a push by a same-team player goes to the teammate record and leaves
        // the opponent record, force-zone flag and timer untouched.
        if (LevelManager.Instance is TeamLevelManager teamManager &&
            TeamLevelManager.Instance.GetTeamID(i_LastPlayerID) == TeamLevelManager.Instance.GetTeamID(m_PlayerID))
        {
            m_LastTeammatePushTimer = LAST_TEAMMATE_CHECK;
            m_LastTeammatePush = i_LastPlayerID;
            return;
        }

        m_LastPushWasForceZone = i_IsForceZone;
        m_LastOpponentPushTimer = LastOpponentCheck;
        m_LastPushingPlayer = i_LastPlayerID;
    }

    public virtual void ResetLastBlower()
    {
        m_LastPushingPlayer = -1;
    }

    public virtual void ResetLastTeammate()
    {
        m_LastTeammatePush = -1;
    }

    protected virtual void OnPlayerTouchGround(bool i_TouchGround)
    {
        m_IsTouchingGround = i_TouchGround;
    }

    protected virtual void OnGameStart()
    {
    }

    protected virtual void OnGameOver()
    {
        ResetItem();
    }

    #region Utilities

    public void UpdateIsMine(bool i_IsHuman)
    {
        // Both flags start false and at most one becomes true: humans use the plain menu lookup,
        // AIs the lookup with the extra arguments.
        m_IsMine = false;
        m_IsAIMine = false;
        if (i_IsHuman)
        {
            MenuPlayerInfo info = PlayerManager.GetMenuInfoByID(m_PlayerID);
            if (info is { IsMine: true })
            {
                m_IsMine = true;
            }
        }
        else
        {
            MenuPlayerInfo info = PlayerManager.GetMenuInfoByID(m_PlayerID, false, true);
            if (info is { IsMine: true })
            {
                m_IsAIMine = true;
            }
        }
    }

    #endregion
}
