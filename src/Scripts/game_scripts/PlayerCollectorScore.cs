/*
 * Tracks a player's scoring in the orb-collecting mode. An orb the player sucks up is remembered,
 * and if the player dies holding it inside a scoring zone, the orb is destroyed and counted as a
 * dunk for that zone. Start wires the player's spawn event and the stuck and unstuck callbacks.
 * Trigger contacts with base-tagged colliders record which player's hole the player is over. Death
 * reads both the held orb and the hole to award orb scores and to credit a pusher who knocked this
 * player into their own hole. Score feedback, stats and the per-size and per-color orb counts all
 * go through OnOrbInTube.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class PlayerCollectorScore : PlayerGameScore
{
    /// <summary>
    /// Set by the unstuck callback and consumed by the next Update, so the held orb reference lasts
    /// until then; a Death that runs before that Update still sees the orb.
    /// </summary>
    private bool m_ResetHasOrb;
    private int m_SmallOrbCount;
    private int m_BigOrbCount;
    private int m_NormalOrbCount;
    private int m_GoldOrbCount;

    /// <summary>
    /// Player ID of the hole this player is over, or -1 when none; compared with m_PlayerID in
    /// Death.
    /// </summary>
    private int m_FallingHoleID = -1;

    private CollectorOrb m_StuckOrb;
    /// <summary>
    /// Deaths while holding an orb, counted only up to 15 for the achievement.
    /// </summary>
    private int m_DunkedOrb;

    /// <summary>
    /// Distinct opponent IDs credited as pushed into their hole, capped at 5.
    /// </summary>
    private List<int> m_OpponentsInHole = new List<int>();

    private AddBlowForcePlayer m_ABFPlayer;
    #region Properties

    public int SmallOrbCount
    {
        get { return m_SmallOrbCount; }
    }

    public int BigOrbCount
    {
        get { return m_BigOrbCount; }
    }

    public int NormalOrbCount
    {
        get { return m_NormalOrbCount; }
    }

    public int GoldOrbCount
    {
        get { return m_GoldOrbCount; }
    }

    #endregion

    protected override void Start()
    {
        base.Start();

        CollectorLevelManager.Instance.RegisterCollectorScore(this);

        //Get the Playerspecific ForceZoneDatas
        m_ABFPlayer = GetComponent<AddBlowForcePlayer>();
        GetComponent<JALVIBEX.Player>().m_OnSpawn += OnSpawn;
        Aspire aspire = GetComponent<Aspire>();
        // OnObjectStuck keeps only orb rigidbodies, while an unstuck event for any object
        // schedules a clear.
        aspire.RegisterOnObjectStuck(OnObjectStuck);
        aspire.RegisterOnObjectUnStuck(OnObjectUnstuck);
    }

    /// <summary>
    /// Collision with the Collector hole. 
    /// </summary>
    private void OnTriggerEnter(Collider i_Other)
    {
        // Only base-tagged colliders under a CollectorSpawnPoint set the hole ID; other triggers
        // leave it unchanged.
        if (i_Other.tag.Equals(ProjectUtils.BASE_TAG))
        {
            CollectorSpawnPoint spawnPoint = i_Other.GetComponentInParent<CollectorSpawnPoint>();
            if (spawnPoint != null)
            {
                m_FallingHoleID = spawnPoint.PlayerID;
            }
        }
    }

    private void OnTriggerExit(Collider i_Other)
    {
        // Leaving a hole while airborne keeps the ID, so a player who falls through it is still
        // matched to that hole when Death runs.
        if (i_Other.tag.Equals(ProjectUtils.BASE_TAG) && m_IsTouchingGround) // When the player is on the ground, falling hole is useless
        {
            m_FallingHoleID = -1;
        }
    }

    protected override void Update()
    {
        base.Update();
        if (m_ResetHasOrb)
        {
            m_ResetHasOrb = false;
            m_StuckOrb = null;
        }
    }

    #region OrbInTube

    /// <summary>
    /// Called by the tube when the orb is in the tube
    /// </summary>
    /// <param name="i_ZonePlayerID">
    /// The zone ID of the tube
    /// </param>
    public void OnOrbInTube(int i_ZonePlayerID, int i_OrbValue, bool i_IsSmall, bool i_IsGolden, bool i_IsMine = false)
    {
        // i_ZonePlayerID picks whose stats and feedback receive the orb value, but the counters
        // below belong to this component whatever the zone. Size and color are counted
        // independently, so a small golden orb raises both m_SmallOrbCount and m_GoldOrbCount.
        StatsManager.StatsType type = i_IsSmall ? StatsManager.StatsType.Small_Orb : StatsManager.StatsType.Big_Orb;
        StatsManager.Instance.AddToStat(i_ZonePlayerID, type, i_OrbValue, false, i_IsMine);
        CollectorScoreManager.Instance.AddScoreFeedback(i_ZonePlayerID, i_OrbValue, false, i_IsMine);
        if (i_IsSmall)
        {
            m_SmallOrbCount++;
        }
        else
        {
            m_BigOrbCount++;
        }
        if (i_IsGolden)
        {
            m_GoldOrbCount++;
        }
        else
        {
            m_NormalOrbCount++;
        }
        // Achievement progress depends on this component's own IsMine flag; i_IsMine is only
        // passed to stats and feedback.
        if (IsMine)
        {
            AchievementProcess.AddToCurrent(i_OrbValue);
        }

        ProcessScoreFX(i_ZonePlayerID, i_IsSmall, i_IsGolden);
    }

    private void OnSpawn()
    {
        m_FallingHoleID = -1;
        m_StuckOrb = null;
    }

    protected override void Death(int i_PlayerID)
    {
        // Outside the in-game state the held orb is dropped without scoring, and base.Death
        // returns early for the same condition.
        if (Singleton<GameManager>.Exists() && !GameManager.IsInGameState)
        {
            m_StuckOrb = null;
            m_ABFPlayer.ZoneID = -1;
            base.Death(i_PlayerID);
            return;
        }

        // A dunk is scored only for a locally owned human or AI, and only when the blow-force
        // component reports a zone other than -1. The orb is then unregistered, scored with
        // i_IsMine true and despawned.
        if (m_StuckOrb != null)
        {
            if (IsMine || IsAIMine)
            {
                if (m_ABFPlayer.ZoneID != -1)
                {
                    CollectorLevelManager.Instance.OnOrbDestroyed(m_StuckOrb);
                    OnOrbInTube(m_ABFPlayer.ZoneID, m_StuckOrb.OrbValue, m_StuckOrb.IsSmall, m_StuckOrb.IsGolden, true);

                    //Destroy the orb 
                    JALVIBEX.Spawner.Destroy(m_StuckOrb.gameObject);
                }

                // The counter advances whenever a locally owned player dies holding an orb, and
                // the achievement fires once, on the step from 14 to 15.
                if(m_DunkedOrb < 15)
                {
                    m_DunkedOrb++;
                    if(m_DunkedOrb >= 15)
                    {
                        AchievementProcess.Process(AchievementID.Marbles_Dunk15Orbs);
                    }
                }
            }

            m_StuckOrb.ResetZoneID();
        }

        // Falling into one's own hole: if the hole ID equals this player's ID and someone pushed
        // last, that pusher's score receives i_PlayerID, but only when the pusher's menu info is
        // locally owned.
        if (m_FallingHoleID == m_PlayerID && m_LastPushingPlayer != -1)
        {
            JALVIBEX.Player player = PlayerManager.GetPlayerByID(m_LastPushingPlayer);
            MenuPlayerInfo info = PlayerManager.GetMenuInfoByID(m_LastPushingPlayer);
            if (info is { IsMine: true })
            {
                PlayerCollectorScore score = player.GetComponent<PlayerCollectorScore>();
                if (score != null)
                {
                    score.AddOpponentInHole(i_PlayerID);
                }
            }
        }

        // As in the out-of-game path, the orb and the blow-force zone are cleared before the base
        // handling, so the next life starts empty.
        m_StuckOrb = null;
        m_ABFPlayer.ZoneID = -1;
        base.Death(i_PlayerID);
    }

    private void ProcessScoreFX(int i_PlayerID, bool i_IsSmall, bool i_IsGolden)
    {
        //First we generate the FX name
        string fxName = "";
        // The name is a size and gold prefix followed by the color scheme number counted from 1;
        // e.g. a small golden orb for a zone whose scheme is 2 gives
        // "fxMarbleScore_Small_Golden_P3".
        if (i_IsSmall)
        {
            fxName = i_IsGolden ? "fxMarbleScore_Small_Golden_P" : "fxMarbleScore_Small_P";
        }
        else
        {
            fxName = i_IsGolden ? "fxMarbleScore_Big_Golden_P" : "fxMarbleScore_Big_P";
        }
        // The color scheme is taken from the zone's player, not from this one.
        int scheme = PlayerManager.GetMenuInfoByID(i_PlayerID, true, true).ColorScheme;
        fxName += (scheme + 1).ToString();

        //Then we spawnit
        GameObject spawnedFX = FXManager.Instance.Spawn(fxName);
        CollectorSpawnPoint spawnPoint = CollectorLevelManager.Instance.GetSpawnPointByID(i_PlayerID);
        // The effect is parented to the zone's spawn point with zero local offset, so it plays at
        // that hole.
        spawnedFX.transform.SetParent(spawnPoint.transform);
        spawnedFX.transform.localPosition = Vector3.zero;
    }

    private void OnObjectStuck(Rigidbody stuckObject)
    {
        CollectorOrb orb = stuckObject.GetComponent<CollectorOrb>();
        if (orb != null)
        {
            m_StuckOrb = orb;
        }
    }

    private void OnObjectUnstuck(Rigidbody unstuckObject)
    {
        // Only sets the flag; the clear happens in the next Update.
        m_ResetHasOrb = true;
    }

    public void AddOpponentInHole(int i_OpponentID)
    {
        // Duplicates and IDs after the fifth are ignored, so the achievement fires once, when the
        // fifth distinct opponent is added.
        if (m_OpponentsInHole.Count < 5 && !m_OpponentsInHole.Contains(i_OpponentID))
        {
            m_OpponentsInHole.Add(i_OpponentID);
            if (m_OpponentsInHole.Count >= 5)
            {
                AchievementProcess.Process(AchievementID.Marbles_PushOpponentsHole);
            }
        }
    }

    #endregion
}
