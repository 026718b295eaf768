/*
 * Extends the base bot's state machine with two states, one that walks to the free trophy and one
 * that carries the held trophy back to the spawning point whose PlayerID matches this bot.
 * TakeDecision checks these in order: delivery when this bot holds the trophy, then a chance roll
 * for fetching an available trophy, and otherwise the base decision. An online client that is not
 * master decides nothing. Both states steer through MoveTo, which shares m_TargetTimer, and they
 * drop back to BaseState.Decision once their condition no longer holds.
 */
using UnityEngine;

//Perfect Storm bot: fights like every bot, and when the trophy is free goes for it and brings it to its spawn
public class PerfectStormAIBehaviour : AIBehaviour
{
    private enum StormState
    {
        /// <summary>
        /// Values start at BaseState.COUNT so the added states never share an ID with the base
        /// states registered in the same machine.
        /// </summary>
        GetTrophy = (int)BaseState.COUNT,
        DeliverTrophy,
    }

    /// <summary>
    /// Seconds the bot keeps chasing the trophy before it gives up and decides again.
    /// </summary>
    private const float MAX_GET_TROPHY_TIME = 8f;
    private const float TARGET_CHECK_TIME = 0.4f;

    private float m_StateTimer;
    private float m_TargetTimer;

    private bool HasTrophyManager => SceneSingleton<TrophyManager>.Exists();

    /// <summary>
    /// True only while a TrophyManager exists and reports this bot's player ID as the holder.
    /// </summary>
    private bool HasTrophy => HasTrophyManager && SceneSingleton<TrophyManager>.Instance.TrophyTakenByIndex == m_PlayerID;

    protected override void InitSM()
    {
        base.InitSM();

        m_SM.AddState((int)StormState.GetTrophy);
        m_SM.OnEnter((int)StormState.GetTrophy, OnGetTrophyEnter);
        m_SM.OnUpdate((int)StormState.GetTrophy, OnGetTrophyUpdate);

        m_SM.AddState((int)StormState.DeliverTrophy);
        m_SM.OnEnter((int)StormState.DeliverTrophy, OnDeliverEnter);
        m_SM.OnUpdate((int)StormState.DeliverTrophy, OnDeliverUpdate);
    }

    protected override void TakeDecision()
    {
        if (OnlineManager.IsConnected && !OnlineManager.IsMaster) { return; }

        // Holding the trophy is checked before anything else, so the fetch roll and the base
        // decision only run for a bot without it.
        if (HasTrophy)
        {
            m_SM.ChangeState((int)StormState.DeliverTrophy);
            return;
        }

        // Random.value lies in [0,1], so with m_GetPowerupChance at 0.3 about three decisions in
        // ten go for an available trophy, and the rest fall through to the base decision.
        if (HasTrophyManager && SceneSingleton<TrophyManager>.Instance.IsTrophyAvailable && SceneSingleton<TrophyManager>.Instance.GetTrophy != null
            && Random.value <= m_AIData.m_GetPowerupChance)
        {
            m_SM.ChangeState((int)StormState.GetTrophy);
            return;
        }

        base.TakeDecision();
    }

    #region Trophy
    private void OnGetTrophyEnter()
    {
        m_StateTimer = MAX_GET_TROPHY_TIME;
        // Zero makes the first MoveTo set a target at once instead of waiting a full check period.
        m_TargetTimer = 0f;
    }

    private void OnGetTrophyUpdate()
    {
        m_StateTimer -= Time.deltaTime;

        TrophyManager trophies = SceneSingleton<TrophyManager>.Instance;
        // Checked first so a pickup leads straight to delivery instead of through the give-up test
        // below.
        if (HasTrophy)
        {
            m_SM.ChangeState((int)StormState.DeliverTrophy);
            return;
        }

        // Gives up when the manager, the trophy or its availability is gone, or when the 8 s
        // budget has run down to zero.
        if (trophies == null || !trophies.IsTrophyAvailable || trophies.GetTrophy == null || m_StateTimer <= 0f)
        {
            ChangeState(BaseState.Decision);
            return;
        }

        MoveTo(trophies.GetTrophy.transform.position);
    }

    private void OnDeliverEnter()
    {
        m_TargetTimer = 0f;
    }

    private void OnDeliverUpdate()
    {
        if (!HasTrophy)
        {
            ChangeState(BaseState.Decision);
            return;
        }

        // Searches all spawning points on every update and heads to the first one owned by this
        // bot. If none matches, no new target is set.
        SpawningPoint[] points = FindObjectsOfType<SpawningPoint>();
        for (int i = 0; i < points.Length; i++)
        {
            if (points[i].PlayerID == m_PlayerID)
            {
                MoveTo(points[i].transform.position);
                return;
            }
        }
    }

    /// <summary>
    /// Throttles SetTarget to once per TARGET_CHECK_TIME. At 60 fps, 0.4 s is about every 24th
    /// frame. The target is flattened to the bot's own height.
    /// </summary>
    private void MoveTo(Vector3 i_Position)
    {
        m_TargetTimer -= Time.deltaTime;
        if (m_TargetTimer > 0f)
        {
            return;
        }

        m_TargetTimer = TARGET_CHECK_TIME;

        Vector3 position = i_Position;
        position.y = transform.position.y;
        SetTarget(position);
    }
    #endregion
}
