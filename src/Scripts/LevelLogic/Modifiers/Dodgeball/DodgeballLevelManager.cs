/*
 * Runs a team dodgeball match: it spawns bombs from ball cannons on a schedule over normalized
 * game time, applies explosion effects when a ball is destroyed, detects an "ace" when a whole
 * team dies in quick succession, and tracks live balls and CPU behaviours. Start hooks game start,
 * game over and round events. Game start turns on auto-spawning, which Update drives through
 * threshold crossings and a retry queue for when no cannon is free. Each destroyed ball goes
 * through OnBallDestroyed, which pushes or shatters nearby bodies and then asks SpawnBall for a
 * replacement, so the ball count holds steady. Online, only the master spawns balls and tracks
 * deaths.
 */
using System.Collections.Generic;
using UnityEngine;

public class DodgeballLevelManager : TeamLevelManager
{

    /// <summary>
    /// Each entry is a normalized game time. Update spawns one ball when the game time crosses it,
    /// so the array length is the number of balls the match builds up to. Start may append entries
    /// to this array or drop one, depending on the chaos settings.
    /// </summary>
    [Header("Dodgeball Tweaks")]
    [SerializeField, Range(0f, 1f), Tooltip("(In Normalized Time) After how long a new bomb is spawned")]
    private float[] m_BombsToSpawn;

    [Header("Dodgeball References")]
    [SerializeField] private BoxCollider m_BlueWalkableArea;
    [SerializeField] private BoxCollider m_RedWalkableArea;
    /// <summary>
    /// GetBallMaterialByID indexes this list directly by player ID, so it needs an entry for every
    /// player ID in use.
    /// </summary>
    [SerializeField] private List<Data> m_Data;
    [Header("Feedback")]
    [SerializeField] private GameObject m_AceFeedbackPrefab;
    [SerializeField] private Material m_FeedbackRedMat;
    [SerializeField] private Material m_FeedbackBlueMat;

    /// <summary>
    /// With a value of 4, this is both the explosion radius for the overlap query and the divisor
    /// for normalized distance.
    /// </summary>
    private const float ASSIST_MAX_TIME = 1F * 4F;
    private const float EXPLOSION_FORCE = 2.0F * 75;
    private const float EXPLOSION_UPWARDS_MODIFIER = 0.5F;
    /// <summary>
    /// Clamp bounds for the distance factor: every pushed body gets between 25% and 45% of
    /// EXPLOSION_FORCE (150).
    /// </summary>
    private const float MIN_NORMALIZED_DISTANCE = 0.25F;
    private const float MAX_NORMALIZED_DISTANCE = 0.45F;

    /// <summary>
    /// IDs of the players already hit by the current explosion, so a player with several colliders
    /// is handled once.
    /// </summary>
    protected List<int> m_PlayersValidated = new List<int>();
    /// <summary>
    /// Fixed buffer for OverlapSphereNonAlloc: one explosion handles at most 20 colliders, and any
    /// extra ones go unseen.
    /// </summary>
    protected Collider[] m_ExplosionColliders = new Collider[20];

    protected bool m_AutoSpawn = false;
    /// <summary>
    /// Covers the players of both teams, interactables and the environment.
    /// </summary>
    protected int m_ExplosionLayerMask;
    /// <summary>
    /// Counts the scheduled spawns already triggered. OnNewRoundStart respawns this many balls.
    /// </summary>
    private int m_CurrentBallCount = 0;

    /// <summary>
    /// Starts at -1 so that a threshold of 0 still counts as crossed on the first frame.
    /// </summary>
    private float m_PreviousGameTime = -1f;

    private GameObject m_CurrentFeedbackGO;

    /// <summary>
    /// True between round over and new round start. While set, it blocks scheduled, queued and
    /// replacement spawns.
    /// </summary>
    private bool m_NewRoundTransition = false;

    /// <summary>
    /// Spawns that found no free cannon. Update retries one of them every QUEUED_BOMBS_TIME
    /// seconds.
    /// </summary>
    private const float QUEUED_BOMBS_TIME = 0.5f;
    private int m_QueuedBombsCount = 0;
    private float m_QueuedBombsTimer = 0f;

    /// <summary>
    /// Deaths per team inside the ace window. They reset when the team's timer runs out or when an
    /// ace is shown.
    /// </summary>
    private int m_BlueDeathCount = 0;
    private int m_RedDeathCount = 0;
    private const float ACE_TIME = 1f;
    private float m_BlueAceTimer = 0f;
    private float m_RedAceTimer = 0f;

    /// <summary>
    /// Balls added through RegisterBall. GetRandomBall picks from this list, and offline round
    /// clearing explodes its entries.
    /// </summary>
    private List<Dodgeball> m_Dodgeballs = new List<Dodgeball>();
    private System.Action<Dodgeball> m_OnBallAreaChanged = null;

    /// <summary>
    /// Indices into m_BallCannons of the cannons that were free at the last SpawnBall.
    /// </summary>
    private List<int> m_AvailableCannons = new List<int>();
    private BallCannon[] m_BallCannons;

    /// <summary>
    /// Built only on the master or offline, and only for a team that has players; otherwise these
    /// stay null.
    /// </summary>
    private List<DodgeballAIBehaviour> m_BlueAIBehaviours;
    private List<DodgeballAIBehaviour> m_RedAIBehaviours;

    [System.Serializable]
    private class Data
    {
        public Material m_BallMaterial;
    }

    /// <summary>
    /// The as-cast yields null when the scene's LevelManager is not a dodgeball one, and Unity's
    /// Object-to-bool conversion turns that into false.
    /// </summary>
    public static bool Exists()
    {
        return SceneSingleton<LevelManager>.m_Instance as DodgeballLevelManager;
    }

    /// <summary>
    /// Hides the base Instance and returns null in levels whose manager is of another type.
    /// </summary>
    public static new DodgeballLevelManager Instance
    {
        get
        {
            return SceneSingleton<LevelManager>.m_Instance as DodgeballLevelManager;
        }
    }

    /// <summary>
    /// Cannons are collected once here, so cannons created later are never used. Round handlers are
    /// added only when the settings have rounds.
    /// </summary>
    protected override void Start()
    {
        base.Start();

        m_ExplosionLayerMask = ProjectUtils.PLAYER_BLUE_AND_RED | ProjectUtils.INTERACTABLE | ProjectUtils.ENVIRONMENT;

        m_BallCannons = FindObjectsOfType<BallCannon>();

        if (SettingsManager.HasRounds)
        {
            SettingsManager.m_OnRoundOver += OnRoundOver;
            SettingsManager.m_OnNewRoundStart += OnNewRoundStart;
        }

        if (SettingsManager.IsChaosExtreme)
        {
            // Chaos extreme adds spawns at 10% and 40% of the game. Their place in the array does
            // not matter, because Update tests each threshold on its own.
            List<float> l_TimeToSpawn = new List<float>(m_BombsToSpawn);
            l_TimeToSpawn.Add(0.1F);
            l_TimeToSpawn.Add(0.4F);
            m_BombsToSpawn = l_TimeToSpawn.ToArray();
        }
        else if (!SettingsManager.IsChaosOn)
        {
            // With chaos off, the last configured time is dropped, leaving one ball fewer. This
            // needs at least one entry.
            List<float> l_TimeToSpawn = new List<float>(m_BombsToSpawn);
            l_TimeToSpawn.RemoveAt(l_TimeToSpawn.Count - 1);
            m_BombsToSpawn = l_TimeToSpawn.ToArray();
        }

        if (Singleton<GameManager>.Exists())
        {
            Singleton<GameManager>.Instance.RegisterOnGameStart(OnGameStart);
            Singleton<GameManager>.Instance.RegisterOnGameOver(OnGameOver);
        }
    }

    protected override void Update()
    {
        base.Update();

        // Non-master clients skip spawning and also the ace timers.
        if (OnlineManager.IsConnected && !OnlineManager.IsMaster)
            return;

        if (m_AutoSpawn && !m_NewRoundTransition)
        {
            // A threshold fires when previous < t <= current. Example: with times {0, 0.3}, a
            // previous time of 0.28 and a current time of 0.31, the second ball spawns. A frame
            // that jumps past several thresholds spawns one ball for each. Once all have fired,
            // the time stops being tracked.
            if (m_CurrentBallCount < m_BombsToSpawn.Length)
            {
                for (int i = 0; i < m_BombsToSpawn.Length; i++)
                {
                    if (m_PreviousGameTime < m_BombsToSpawn[i] && GameManager.NormalizedGameTime >= m_BombsToSpawn[i])
                    {
                        m_CurrentBallCount++;
                        SpawnBall();
                    }
                }

                m_PreviousGameTime = GameManager.NormalizedGameTime;
            }

            // The timer starts at 0, so the first queued retry runs on the next frame and later
            // ones every 0.5 s. If there is still no free cannon, SpawnBall queues the ball again.
            if (m_QueuedBombsCount > 0)
            {
                m_QueuedBombsTimer -= Time.deltaTime;
                if (m_QueuedBombsTimer <= 0f)
                {
                    m_QueuedBombsCount--;
                    m_QueuedBombsTimer = QUEUED_BOMBS_TIME;
                    SpawnBall();
                }
            }
        }

        // Each death in OnPlayerDeath restarts this timer. If it runs out before the next death,
        // the team's count goes back to 0.
        if (m_BlueAceTimer > 0f)
        {
            m_BlueAceTimer -= Time.deltaTime;
            if (m_BlueAceTimer <= 0f)
                m_BlueDeathCount = 0;
        }

        if (m_RedAceTimer > 0f)
        {
            m_RedAceTimer -= Time.deltaTime;
            if (m_RedAceTimer <= 0f)
                m_RedDeathCount = 0;
        }
    }

    /// <summary>
    /// Round events are removed even if they were never added; removing a handler that isn't
    /// present leaves a C# delegate unchanged.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (Singleton<GameManager>.Exists())
        {
            Singleton<GameManager>.Instance.UnregisterOnGameStart(OnGameStart);
            Singleton<GameManager>.Instance.UnregisterOnGameOver(OnGameOver);
        }

        SettingsManager.m_OnRoundOver -= OnRoundOver;
        SettingsManager.m_OnNewRoundStart -= OnNewRoundStart;
    }

    public override void SpawnPlayers(List<MenuPlayerInfo> i_PlayerInfos, List<MenuPlayerInfo> i_CPUInfos)
    {
        // The base call runs first so the team lists are filled before death handlers and AI
        // behaviours are attached, which happens only on the master or offline.
        base.SpawnPlayers(i_PlayerInfos, i_CPUInfos);

        if (OnlineManager.IsConnected && !OnlineManager.IsMaster)
            return;

        if (m_BlueTeamPlayers.Count > 0)
        {
            m_BlueAIBehaviours = new List<DodgeballAIBehaviour>();
            for (int i = 0; i < m_BlueTeamPlayers.Count; i++)
            {
                m_BlueTeamPlayers[i].m_OnDeath += OnPlayerDeath;

                if (!m_BlueTeamPlayers[i].IsHuman)
                {
                    m_BlueAIBehaviours.Add(m_BlueTeamPlayers[i].GetComponent<DodgeballAIBehaviour>());
                    m_BlueAIBehaviours[m_BlueAIBehaviours.Count - 1].SetWalkableArea(m_BlueWalkableArea.bounds);
                }
            }
        }

        if (m_RedTeamPlayers.Count > 0)
        {
            m_RedAIBehaviours = new List<DodgeballAIBehaviour>();
            for (int i = 0; i < m_RedTeamPlayers.Count; i++)
            {
                m_RedTeamPlayers[i].m_OnDeath += OnPlayerDeath;

                if (!m_RedTeamPlayers[i].IsHuman)
                {
                    m_RedAIBehaviours.Add(m_RedTeamPlayers[i].GetComponent<DodgeballAIBehaviour>());
                    m_RedAIBehaviours[m_RedAIBehaviours.Count - 1].SetWalkableArea(m_RedWalkableArea.bounds);
                }
            }
        }
    }

    /// <summary>
    /// Teams of one never score an ace. Example: in a team of 3, deaths at 0 s, 0.6 s and 1.4 s
    /// count 1, 2, 3 because each gap is under 1 s, and the third death triggers the ace. A gap
    /// over 1 s resets the count in Update, so the next death counts as 1. Online, the ace goes
    /// through RemoteOnAce instead of being shown here.
    /// </summary>
    private void OnPlayerDeath(int i_PlayerID)
    {
        if (GetTeamID(i_PlayerID) == TeamID.Blue)
        {
            if (m_BlueTeamPlayers.Count <= 1)
                return;

            m_BlueAceTimer = ACE_TIME;
            m_BlueDeathCount++;
            if (m_BlueDeathCount >= m_BlueTeamPlayers.Count)
            {
                if (OnlineManager.IsConnected)
                    OnlineManager.RemoteOnAce(TeamID.Blue);
                else
                    DisplayAce(TeamID.Blue);
            }
        }
        else
        {
            if (m_RedTeamPlayers.Count <= 1)
                return;

            m_RedAceTimer = ACE_TIME;
            m_RedDeathCount++;
            if (m_RedDeathCount >= m_RedTeamPlayers.Count)
            {
                if (OnlineManager.IsConnected)
                    OnlineManager.RemoteOnAce(TeamID.Red);
                else
                    DisplayAce(TeamID.Red);
            }
        }
    }

    /// <summary>
    /// Only one feedback exists at a time, and the team's counters reset so the next death starts
    /// fresh. The achievement is granted at most once per call, and only if any player on the
    /// opposite team is human.
    /// </summary>
    public void DisplayAce(TeamID i_TeamID)
    {
        if (m_CurrentFeedbackGO != null)
            Destroy(m_CurrentFeedbackGO);

        if (i_TeamID == TeamID.Blue)
        {
            m_BlueDeathCount = 0;
            m_BlueAceTimer = 0f;
        }
        else
        {
            m_RedDeathCount = 0;
            m_RedAceTimer = 0f;
        }

        m_CurrentFeedbackGO = Instantiate(m_AceFeedbackPrefab);
        m_CurrentFeedbackGO.GetComponent<FeedbackMessage>().SetLabelsMaterial(i_TeamID == TeamID.Blue ? m_FeedbackRedMat : m_FeedbackBlueMat);
        Singleton<WindowManager>.Instance.AddToUI(m_CurrentFeedbackGO.transform);
        WwiseManager.Play(SoundID.dodgeball_ace);
        Destroy(m_CurrentFeedbackGO, 3f);

        List<JALVIBEX.Player> l_OtherTeam = i_TeamID == TeamID.Blue ? m_RedTeamPlayers : m_BlueTeamPlayers;
        for (int i = 0; i < l_OtherTeam.Count; i++)
        {
            MenuPlayerInfo l_Info = PlayerManager.GetMenuInfoByID(l_OtherTeam[i].PlayerID);
            if (l_Info != null && l_Info.m_IsHuman)
            {
                AchievementProcess.Process(AchievementID.Dodgeball_Ace);
                break;
            }
        }
    }

    /// <summary>
    /// Nothing happens outside the in-game state, before game start, after game over or during a
    /// round transition.
    /// </summary>
    public virtual void OnBallDestroyed(Dodgeball i_Dodgeball)
    {
        if (Singleton<GameManager>.Exists() && !GameManager.IsInGameState)
            return;

        if (!m_AutoSpawn || m_NewRoundTransition)
            return;


        // Online, a ball owned by another client causes no explosion here; the master only spawns
        // its replacement.
        if (OnlineManager.IsConnected)
        {
            if (!i_Dodgeball.IsMine)
            {
                if (OnlineManager.IsMaster)
                    SpawnBall();
                return;
            }
        }

        // Collects colliders on the explosion layers within radius 4 of the ball.
        int l_NumExplosionColliders = Physics.OverlapSphereNonAlloc(i_Dodgeball.transform.position, ASSIST_MAX_TIME, m_ExplosionColliders, m_ExplosionLayerMask);
        if (l_NumExplosionColliders > 0)
        {
            TeamID teamSide = i_Dodgeball.transform.position.x <= 0f ? TeamID.Blue : TeamID.Red;
            TeamID enemyTeam = TeamIDHelper.GetOpposite(teamSide);
            m_PlayersValidated.Clear();

            for (int i = 0; i < l_NumExplosionColliders; ++i)
            {
                bool l_WasKilled = true;
                bool l_IsPlayer = m_ExplosionColliders[i].tag.Equals(ProjectUtils.PLAYER_TAG);

                // A nearby bomb is set off in a chain and gets no push itself.
                if (m_ExplosionColliders[i].tag.Equals(ProjectUtils.BOMB_TAG))
                {
                    Dodgeball l_Dodgeball = m_ExplosionColliders[i].GetComponentInParent<Dodgeball>();
                    if (l_Dodgeball != null)
                    {
                        l_Dodgeball.Explode(true, true);
                        continue;
                    }
                }
                else if (l_IsPlayer)
                {
                    JALVIBEX.Player l_PlayerHit = m_ExplosionColliders[i].GetComponentInParent<JALVIBEX.Player>();

                    if (l_PlayerHit != null)
                    {
                        // Skipping repeated colliders keeps the FX, touch processing and push to
                        // one per player.
                        if (m_PlayersValidated.Contains(l_PlayerHit.PlayerID))
                            continue;

                        Singleton<FXManager>.Instance.Spawn("fxDodgeballImpact", l_PlayerHit.CharacterBones);
                        m_PlayersValidated.Add(l_PlayerHit.PlayerID);

                        ProcessTouchInfos(i_Dodgeball.GetTouchInfos(l_PlayerHit.TeamID), l_PlayerHit);

                        // An invulnerable player gets no push and no shatter.
                        if (l_PlayerHit.IsInvulnerable)
                            l_WasKilled = false;
                        else
                            l_PlayerHit.SetLastPlayerInteractable(i_Dodgeball.LatestTouch.m_PlayerID);
                    }
                }
                else if (m_ExplosionColliders[i].tag.Equals(ProjectUtils.AIR_GUN_TAG))
                {
                    // Air-gun colliders are ignored completely.
                    continue;
                }

                if (l_WasKilled)
                {
                    // The direction is flattened to the ball's height and then tilted up by 0.5.
                    Rigidbody l_Rb = m_ExplosionColliders[i].GetComponentInParent<Rigidbody>();
                    if (l_Rb != null)
                    {
                        Vector3 l_Position = l_Rb.transform.position;
                        l_Position.y = i_Dodgeball.transform.position.y;
                        Vector3 l_Dir = l_Position - i_Dodgeball.transform.position;

                        l_Dir.y += EXPLOSION_UPWARDS_MODIFIER;

                        // Example: a player 2 units away gives |dir| ≈ 2.06, and 1 - 2.06/4 ≈ 0.48
                        // clamps to 0.45, for a force of 0.45 × 150 × 1 = 67.5. A prop 3.5 units
                        // away gives about 0.12, which clamps to 0.25, for 0.25 × 150 × 0.4 = 15.
                        float l_NormalizedDistance = Mathf.Clamp(1f - (l_Dir.magnitude / ASSIST_MAX_TIME), MIN_NORMALIZED_DISTANCE, MAX_NORMALIZED_DISTANCE);
                        float l_Weight = l_IsPlayer ? 1f : 0.4f;

                        float l_Force = l_NormalizedDistance * EXPLOSION_FORCE * l_Weight;

                        if (OnlineManager.IsConnected)
                        {
                            // Online, the push is sent through the body's dispatcher along with
                            // the ball's latest toucher. A body with no dispatcher gets no force.
                            OnlineDispatcher l_Dispatcher = l_Rb.GetComponentInParent<OnlineDispatcher>();
                            if (l_Dispatcher != null)
                            {
                                l_Dispatcher.NetUpdateObject(i_Dodgeball.LatestTouch.m_PlayerID,
                                    l_Rb.transform.position,
                                    l_Dir.normalized * l_Force,
                                    false,
                                    (int)ForceMode.VelocityChange);
                            }
                        }
                        else
                        {
                            l_Rb.AddForce(l_Dir.normalized * l_Force, ForceMode.VelocityChange);
                        }

                        // A destructible hit by the explosion shatters with the same impulse,
                        // using -1 as its first argument.
                        IDestructable l_IDestructable = m_ExplosionColliders[i].GetComponentInParent<IDestructable>();
                        if (l_IDestructable != null)
                        {
                            if (OnlineManager.IsConnected)
                                l_IDestructable.RemoteShatter(-1, l_Dir.normalized * l_Force, false);
                            else
                                l_IDestructable.Shatter(-1, l_Dir.normalized * l_Force, false);
                        }
                    }
                }
            }
        }

        // The replacement spawn keeps the number of live balls steady.
        SpawnBall();
    }

    private void SetupAvailableCannons()
    {
        // Rebuilt on every spawn, since cannon availability changes as they fire.
        m_AvailableCannons.Clear();

        for (int i = 0; i < m_BallCannons.Length; i++)
        {
            if (m_BallCannons[i].IsAvailable)
                m_AvailableCannons.Add(i);
        }
    }

    /// <summary>
    /// Picks a random free cannon and tells it to prepare a shot. When every cannon is busy, the
    /// ball is queued for Update instead.
    /// </summary>
    protected void SpawnBall(int i_ForcedIndex = -1)
    {
        if (OnlineManager.IsConnected && !OnlineManager.IsMaster)
            return;

        SetupAvailableCannons();
        if (m_AvailableCannons.Count == 0)
        {
            m_QueuedBombsCount++;
            Debug.LogError("QueueBomb: " + m_QueuedBombsCount);
            return;
        }

        int l_Index = Random.Range(0, m_AvailableCannons.Count);
        m_BallCannons[m_AvailableCannons[l_Index]].PrepareShoot();
    }

    /// <summary>
    /// Looks up the players on the hit player's opposing team and scans the touches in order. 255
    /// marks "none found yet", and once a touch by an opposing player is stored, the 255 check
    /// keeps the first such touch.
    /// </summary>
    public static void ProcessTouchInfos(List<GenericBall.TouchInfo> i_TouchInfos, JALVIBEX.Player i_Player)
    {
        List<JALVIBEX.Player> l_TeamPlayers = TeamIDHelper.GetOpposite(i_Player.TeamID) == TeamID.Blue ? TeamLevelManager.Instance.BlueTeamPlayers : TeamLevelManager.Instance.RedTeamPlayers;

        GenericBall.TouchInfo l_LastValidTouchInfo = new GenericBall.TouchInfo(255, -1f);
        for (int i = 0; i < i_TouchInfos.Count; ++i)
        {
            for (int j = 0; j < l_TeamPlayers.Count; ++j)
            {
                if (l_TeamPlayers[j].PlayerID == i_TouchInfos[i].m_PlayerID && l_TeamPlayers[j].PlayerID != l_LastValidTouchInfo.m_PlayerID &&
                    l_LastValidTouchInfo.m_PlayerID == 255)
                    l_LastValidTouchInfo = i_TouchInfos[i];
            }
        }
    }

    /// <summary>
    /// Works on a copy so the registry stays unchanged, drawing without repeats. Returns null when
    /// no ball is available to the team or all are targeted.
    /// </summary>
    public Dodgeball GetRandomBall(TeamID i_TeamID)
    {
        List<Dodgeball> l_Dodgeballs = new List<Dodgeball>(m_Dodgeballs);
        while (l_Dodgeballs.Count > 0)
        {
            Dodgeball l_Dodgeball = JALVIBEXUtils.RandomRemove(l_Dodgeballs);
            if (l_Dodgeball.IsAvailable(i_TeamID) && !IsAITargetingBall(l_Dodgeball.GetInstanceID(), i_TeamID))
                return l_Dodgeball;
        }

        return null;
    }

    /// <summary>
    /// Returns false when the queried team has fewer than two AI behaviours, so a lone CPU player
    /// never excludes a ball.
    /// </summary>
    private bool IsAITargetingBall(int i_BallID, TeamID i_TeamID)
    {
        if (i_TeamID == TeamID.Blue)
        {
            if (m_BlueAIBehaviours == null || m_BlueAIBehaviours.Count <= 1)
                return false;

            for (int i = 0; i < m_BlueAIBehaviours.Count; i++)
            {
                if (m_BlueAIBehaviours[i].TargetBallID == i_BallID)
                    return true;
            }
        }

        if (m_RedAIBehaviours != null && m_RedAIBehaviours.Count > 1)
        {
            for (int i = 0; i < m_RedAIBehaviours.Count; i++)
            {
                if (m_RedAIBehaviours[i].TargetBallID == i_BallID)
                    return true;
            }
        }

        return false;
    }

    /// <summary>
    /// The player ID must be a valid index into m_Data.
    /// </summary>
    public Material GetBallMaterialByID(int i_PlayerID)
    {
        return m_Data[i_PlayerID].m_BallMaterial;
    }

    private void OnGameStart()
    {
        m_AutoSpawn = true;
    }

    /// <summary>
    /// Every Dodgeball in the scene explodes, not only the registered ones.
    /// </summary>
    private void OnGameOver()
    {
        m_AutoSpawn = false;

        Dodgeball[] l_Dodgeballs = FindObjectsOfType<Dodgeball>();
        for(int i = 0; i < l_Dodgeballs.Length; i++)
        {
            if(l_Dodgeballs[i] != null)
                l_Dodgeballs[i].Explode(false, false);
        }
    }

    /// <summary>
    /// A human took over a CPU slot, so that player's AI behaviour is removed. This relies on the
    /// team list built in SpawnPlayers.
    /// </summary>
    public override void JoinIn(JALVIBEX.Player i_Player)
    {
        if (i_Player.TeamID == TeamID.Blue)
        {
            for (int i = 0; i < m_BlueAIBehaviours.Count; i++)
            {
                if (m_BlueAIBehaviours[i].PlayerID == i_Player.PlayerID)
                    m_BlueAIBehaviours.RemoveAt(i);
            }
        }
        else
        {
            for (int i = 0; i < m_RedAIBehaviours.Count; i++)
            {
                if (m_RedAIBehaviours[i].PlayerID == i_Player.PlayerID)
                    m_RedAIBehaviours.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// A CPU player took over again, so its behaviour is added back with the team's walkable
    /// bounds. A null player is ignored.
    /// </summary>
    public override void DropOut(JALVIBEX.Player i_CPUPlayer)
    {
        if (i_CPUPlayer != null)
        {
            if (i_CPUPlayer.TeamID == TeamID.Blue)
            {
                m_BlueAIBehaviours.Add(i_CPUPlayer.GetComponent<DodgeballAIBehaviour>());
                m_BlueAIBehaviours[m_BlueAIBehaviours.Count - 1].SetWalkableArea(m_BlueWalkableArea.bounds);
            }
            else
            {
                m_RedAIBehaviours.Add(i_CPUPlayer.GetComponent<DodgeballAIBehaviour>());
                m_RedAIBehaviours[m_RedAIBehaviours.Count - 1].SetWalkableArea(m_RedWalkableArea.bounds);
            }
        }
    }

    /// <summary>
    /// Online, every Dodgeball found in the scene explodes; offline, only the registered ones, with
    /// a different second flag. Pending cannon shots are cancelled so no ball appears during the
    /// transition.
    /// </summary>
    private void OnRoundOver()
    {
        m_NewRoundTransition = true;

        if (OnlineManager.IsConnected)
        {
            Dodgeball[] l_Dodgeballs = FindObjectsOfType<Dodgeball>();
            for (int i = 0; i < l_Dodgeballs.Length; i++)
            {
                if (l_Dodgeballs[i] != null)
                {
                    l_Dodgeballs[i].Explode(false, false);
                }
            }
        }
        else
        {
            for (int i = 0; i < m_Dodgeballs.Count; i++)
            {
                m_Dodgeballs[i].Explode(false, true);
            }
        }

        m_Dodgeballs.Clear();

        for(int i = 0; i < m_BallCannons.Length; i++)
        {
            m_BallCannons[i].CancelShoot();
        }
    }

    /// <summary>
    /// Restores as many balls as had been scheduled before the round ended.
    /// </summary>
    private void OnNewRoundStart()
    {
        m_NewRoundTransition = false;

        for (int i = 0; i < m_CurrentBallCount; i++)
        {
            SpawnBall();
        }
    }

    public void RegisterBall(Dodgeball i_Ball)
    {
        m_Dodgeballs.Add(i_Ball);
    }

    public void UnregisterBall(Dodgeball i_Ball)
    {
        m_Dodgeballs.Remove(i_Ball);
    }

    /// <summary>
    /// Handlers are multicast, and the same handler added twice is stored twice.
    /// </summary>
    public void RegisterOnBallAreaChanged(System.Action<Dodgeball> i_OnBallAreaChanged)
    {
        m_OnBallAreaChanged += i_OnBallAreaChanged;
    }

    public void UnregisterOnBallAreaChanged(System.Action<Dodgeball> i_OnBallAreaChanged)
    {
        m_OnBallAreaChanged -= i_OnBallAreaChanged;
    }
}
