/*
 * Runs a two-team ball match on top of the team level logic: it keeps a short queue of upcoming
 * balls, spawns them, credits each goal to a scorer and an assister, and drives scores,
 * achievements, sounds, lights and on-screen goal messages. Awake fills the queue (the online
 * master also broadcasts it), the end of the tutorial spawns the first ball, and a ball entering a
 * net goes through BallInNet to either the online layer or OnGoal, which scores and spawns the
 * next ball. The spawned ball's reposition callback, UpdateBallInfos, then drops the queue head,
 * refills the queue and refreshes the HUD icons. m_BallInfos and m_CurrentBall are the state these
 * steps share; the public spatial queries give the AI net, zone and goalie positions relative to
 * the current ball.
 */
using JALVIBEX;
using JALVIBEX.Achievements;
using JALVIBEX.Attributes;
using JALVIBEX.Utils;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SoccerLevelManager : TeamLevelManager
{
    #region Static fields and properties

    /// <summary>
    /// The `as` cast yields null when the scene's level manager is some other LevelManager type.
    /// </summary>
    public static SoccerLevelManager Instance { get { return SceneSingleton<LevelManager>.m_Instance as SoccerLevelManager; } }

    #endregion

    #region Constants

    /// <summary>
    /// Length of the upcoming-ball queue that FillBallsList keeps topped up; UpdatePanel shows one
    /// HUD icon per entry.
    /// </summary>
    private const int BALLS_PREVIEW_COUNT = 3;
    private const int MAX_PLAYERS_PER_TEAM = 4;
    /// <summary>
    /// Cosine threshold for IsBehindBall; -0.35 is roughly a 110 degree angle between the two
    /// directions.
    /// </summary>
    private const float BEHIND_BAll_THRESHOLD = -0.35f;
    /// <summary>
    /// Compared against squared distances, so the zone radius is sqrt(150), about 12.25 units.
    /// </summary>
    private const float IN_ZONE_DISTANCE = 150.0f;
    /// <summary>
    /// Time window used in BallInNet when choosing which teammate gets the assist.
    /// </summary>
    private const float ASSIST_MAX_TIME = 2.5f;

    #endregion

    #region Private types

    /// <summary>
    /// Normal and golden materials for one ball type; the list is indexed by the BallType value, as
    /// GetBallMaterial shows.
    /// </summary>
    [System.Serializable]
    private class BallVisualInfo
    {
        public Material m_NormalMat;
        public Material m_GoldenMat;
    }

    /// <summary>
    /// One queued ball; SendRemoteBallsInfos writes it as two bytes, type first, then special type.
    /// </summary>
    private struct BallInfo
    {
        public SoccerBall.BallType m_BallType;
        public SoccerBall.SpecialType m_SpecialType;

        public BallInfo(SoccerBall.BallType i_BallType, SoccerBall.SpecialType i_SpecialType)
        {
            m_BallType = i_BallType;
            m_SpecialType = i_SpecialType;
        }
    }

    #endregion

    #region Serialized Members

    [SerializeField]
    private Transform m_InitialBallSpawnPoint = null;
    [SerializeField]
    private Transform[] m_BallSpawnPoints = null;
    [Header("Soccer Sequence")]
    [SerializeField]
    private SoccerGoalSequenceData m_SoccerGoalSequenceData = null;
    [SerializeField]
    private GameObject m_GoalFeedbackPrefab = null;
    [SerializeField]
    private GameObject m_GoldenGoalFeedbackPrefab = null;
    [SerializeField]
    private Transform m_FieldCenter = null;
    [SerializeField]
    private SoccerNet m_BlueNet = null;
    [SerializeField]
    private SoccerNet m_RedNet = null;
    [SerializeField]
    private SoccerBall[] m_BallsPrefab = null;
    [Header("Balls")]
    [SerializeField]
    [FollowEnum(typeof(SoccerBall.BallType))]
    private List<BallVisualInfo> m_BallVisualInfos = null;
    /// <summary>
    /// Chance per queued ball of becoming DoublePoints, only applied while the chaos setting is on;
    /// Random.value &lt;= 0.25 gives about one in four.
    /// </summary>
    [Header("References")]
    [SerializeField]
    private float m_GoldenChance = 0.25f;
    [Header("Goalkeepers")]
    [SerializeField]
    private float m_GoalieLimitRadius = 9.0f;
    [SerializeField]
    private Vector3 m_GoalieLimitOffset = Vector3.zero;
    [Header("Feedback")]
    [SerializeField]
    private Material m_FeedbackRedMat = null;
    [SerializeField]
    private Material m_FeedbackBlueMat = null;
    [SerializeField]
    private Material m_FeedbackGoldRedMat = null;
    [SerializeField]
    private Material m_FeedbackGoldBlueMat = null;

    #endregion
    
    #region Fields

    private SoccerAIHelper m_AIHelper = null;
    /// <summary>
    /// Highest team scores recorded while still under 10, so the 10-goals achievement is processed
    /// once the score reaches 10.
    /// </summary>
    private int m_PreviousBlueScore = 0;
    private int m_PreviousRedScore = 0;
    /// <summary>
    /// Holds the TeamID value of the team trailing by 5 or more; -1 until such a goal happens, and
    /// nothing in this class resets it.
    /// </summary>
    private int m_LosingTrailBy5 = -1;
    /// <summary>
    /// byte.MaxValue when no scorer could be found.
    /// </summary>
    private int m_LastPlayerGoal = -1;
    /// <summary>
    /// COUNT means no goal has been scored yet.
    /// </summary>
    private TeamID m_LastTeamScored = TeamID.COUNT;
    /// <summary>
    /// Lazily computed unit vectors from each net toward the field center; a zero vector means not
    /// computed yet.
    /// </summary>
    private Vector3 m_BlueNetForward = Vector3.zero;
    private Vector3 m_RedNetForward = Vector3.zero;
    private SoccerBall m_CurrentBall = null;
    private HUDPanel_Soccer m_HUDPanel = null;
    /// <summary>
    /// Upcoming balls; index 0 is the next ball to spawn.
    /// </summary>
    private List<BallInfo> m_BallInfos = new List<BallInfo>();
    /// <summary>
    /// Distinct ball types each team has scored with, used for the score-every-ball achievement in
    /// soccer mode.
    /// </summary>
    private List<int> m_BlueTeamScoredBallsType = new List<int>();
    private List<int> m_RedTeamScoredBallsType = new List<int>();

    #endregion

    #region Properties

    public SoccerGoalSequenceData SGSData { get { return m_SoccerGoalSequenceData; } }

    public int LastPlayerScored { get { return m_LastPlayerGoal; } }

    public TeamID LastTeamScored { get { return m_LastTeamScored; } }

    public Transform BallTransform { get { return m_CurrentBall == null ? null : m_CurrentBall.transform; } }

    public GenericBall CurrentBall { get { return m_CurrentBall; } }

    public float BallSize { get { return m_CurrentBall == null ? 1.0f : m_CurrentBall.Size; } }

    public Vector3 FieldCenterPosition { get { return m_FieldCenter.position; } }

    public int LosingTrailBy5 { get { return m_LosingTrailBy5;  } }

    /// <summary>
    /// Reads the queue head without removing it; removal happens later in UpdateBallInfos. An empty
    /// queue makes the list indexer throw.
    /// </summary>
    protected virtual int GetNextBallIndex
    {
        get
        {
            return (int)m_BallInfos[0].m_BallType;
        }
    }

    protected virtual SoccerBall.SpecialType GetNextBallType
    {
        get
        {
            return m_BallInfos[0].m_SpecialType;
        }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Builds the direction from the team's own net to the ball and the direction from the ball to
    /// the player; a dot product below -0.35 means the player sits back on the own-net side of the
    /// ball. Needs a current ball, since m_CurrentBall is used unchecked.
    /// </summary>
    public bool IsBehindBall(Vector3 i_PlayerPosition, TeamID i_TeamID)
    {
        var ownNetPos = GetGuardingNet(i_TeamID).position;
        var dirBallToNet = (m_CurrentBall.transform.position - ownNetPos).normalized;
        var dirPlayerToBall = (i_PlayerPosition - m_CurrentBall.transform.position).normalized;
        return Vector3.Dot(dirBallToNet, dirPlayerToBall) < BEHIND_BAll_THRESHOLD;
    }

    /// <summary>
    /// True when the ball is within about 12.25 units of the opponent's net transform; false with
    /// no ball.
    /// </summary>
    public bool IsBallInOffensiveZone(TeamID i_TeamID)
    {
        if (m_CurrentBall == null)
        {
            return false;
        }
        var opponetNetPos = GetOppositeNet(i_TeamID).position;
        var sqrFromBallToNetDist = (opponetNetPos - m_CurrentBall.transform.position).sqrMagnitude;
        return sqrFromBallToNetDist <= IN_ZONE_DISTANCE;
    }

    public bool IsBallInDefensiveZone(TeamID i_TeamID)
    {
        if (m_CurrentBall == null)
        {
            return false;
        }
        var ownNetPos = GetGuardingNet(i_TeamID).position;
        var sqrFromBallToNetDist = (ownNetPos - m_CurrentBall.transform.position).sqrMagnitude;
        return sqrFromBallToNetDist <= IN_ZONE_DISTANCE;
    }

    /// <summary>
    /// Returns true when the list entry at index i_PlayerID in the team list is nearest the own
    /// net, so the argument is used as a list index. On ties the earlier index wins because of the
    /// strict comparison.
    /// </summary>
    public bool IsClosestToOwnNet(int i_PlayerID, TeamID i_TeamID)
    {
        var teamPlayers = i_TeamID == TeamID.Blue ? m_BlueTeamPlayers : m_RedTeamPlayers;
        var ownNetPos = GetGuardingNet(i_TeamID).position;
        var indexMin = -1;
        var sqrMin = float.PositiveInfinity;
        for (int i = 0; i < teamPlayers.Count; i++)
        {
            var sqr = (teamPlayers[i].transform.position - ownNetPos).sqrMagnitude;
            if (sqr < sqrMin)
            {
                indexMin = i;
                sqrMin = sqr;
            }
        }
        return indexMin == i_PlayerID;
    }

    public int PlayersDefending(TeamID i_TeamID)
    {
        return GetPlayersCloseToNet(i_TeamID, GetGuardingNet(i_TeamID).position);
    }

    public int PlayersAttacking(TeamID i_TeamID)
    {
        return GetPlayersCloseToNet(i_TeamID, GetOppositeNet(i_TeamID).position);
    }

    /// <summary>
    /// Counts team players whose squared distance to the given position is at most 150, i.e. within
    /// about 12.25 units.
    /// </summary>
    private int GetPlayersCloseToNet(TeamID i_TeamID, Vector3 i_NetPosition)
    {
        var teamPlayers = i_TeamID == TeamID.Blue ? m_BlueTeamPlayers : m_RedTeamPlayers;
        var netPos = i_NetPosition;
        var result = 0;
        for (int i = 0; i < teamPlayers.Count; i++)
        {
            var sqr = (teamPlayers[i].transform.position - netPos).sqrMagnitude;
            if (sqr <= IN_ZONE_DISTANCE)
            {
                result += 1;
            }
        }
        return result;
    }

    public Vector3 GetPlayerPosition(int i_PlayerID, out int i_ZoneID)
    {
        return m_AIHelper.GetZonePosition(i_PlayerID, out i_ZoneID);
    }

    /// <summary>
    /// Caches the direction on first use; if a net sat exactly on the field center the normalized
    /// vector would stay zero and be recomputed on every call.
    /// </summary>
    public Vector3 GetNetForward(TeamID i_TeamID)
    {
        if (i_TeamID == TeamID.Blue)
        {
            if (m_BlueNetForward.sqrMagnitude == 0.0f)
            {
                m_BlueNetForward = (m_FieldCenter.position - m_BlueNet.transform.position).normalized;
            }
            return m_BlueNetForward;
        }
        if (m_RedNetForward.sqrMagnitude == 0.0f)
        {
            m_RedNetForward = (m_FieldCenter.position - m_RedNet.transform.position).normalized;
        }
        return m_RedNetForward;
    }

    /// <summary>
    /// A team guards its own-coloured net: Blue guards m_BlueNet.
    /// </summary>
    public Transform GetGuardingNet(TeamID i_TeamID)
    {
        return i_TeamID == TeamID.Blue ? m_BlueNet.transform : m_RedNet.transform;
    }

    public Vector3 GetGuardingNetLinePosition(TeamID i_TeamID)
    {
        return i_TeamID == TeamID.Blue ? m_BlueNet.LinePosition : m_RedNet.LinePosition;
    }

    public Transform GetOppositeNet(TeamID i_TeamID)
    {
        return i_TeamID == TeamID.Blue ? m_RedNet.transform : m_BlueNet.transform;
    }

    public Vector3 GetOppositeNetLinePosition(TeamID i_TeamID)
    {
        return i_TeamID == TeamID.Blue ? m_RedNet.LinePosition : m_BlueNet.LinePosition;
    }

    /// <summary>
    /// Only the instance allowed to modify state builds the queue, with a normal soccer ball forced
    /// first, and the online master pushes it to the others. The HUD subscription is removed again
    /// in OnDestroy.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        if (OnlineManager.IsModifiable)
        {
            FillBallsList(true);
            if (OnlineManager.IsConnected && OnlineManager.IsMaster)
            {
                SendRemoteBallsInfos();
            }
        }
        m_AIHelper = GetComponent<SoccerAIHelper>();
        HUDWindow.OnWindowAdded += OnHUDAdded;
    }

    /// <summary>
    /// Any mode other than Soccer is treated as hockey for the tracked goal achievement.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        if (GameModeManager.CurrentGameMode == GameMode.Soccer)
        {
            AchievementProcess.SetCurrent(AchievementID.Soccer_100Goals);
        }
        else
        {
            AchievementProcess.SetCurrent(AchievementID.Hockey_99Goals);
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        HUDWindow.OnWindowAdded -= OnHUDAdded;
    }

    /// <summary>
    /// The first ball uses the initial spawn point and gets no UpdateBallInfos callback.
    /// </summary>
    protected override void OnTutorialDone()
    {
        base.OnTutorialDone();
        if (OnlineManager.IsModifiable)
        {
            SpawnNewBall(true, true);
        }
    }

    /// <summary>
    /// i_TeamID is the team whose net the ball entered; the opposite team is credited. The first
    /// touch in the scoring team's touch list becomes the scorer. A later touch by a different
    /// teammate becomes the assist when it sits right next to the scorer's touch in the list, or
    /// when its time difference from the scorer's touch is under 2.5 and smaller than the best
    /// difference so far. Example: scorer touch at index 0 and time 5.0, another teammate at index
    /// 3 and time 6.0: the difference is 1.0, which is under 2.5, so that teammate becomes the
    /// passer. byte.MaxValue marks "no player" throughout.
    /// </summary>
    public void BallInNet(TeamID i_TeamID, SoccerBall i_Ball)
    {
        if (Singleton<GameManager>.Exists() && GameManager.IsInGameState == false)
        {
            return;
        }
        if (OnlineManager.IsModifiable == false)
        {
            return;
        }
        var teamWhoScored = TeamIDHelper.GetOpposite(i_TeamID);
        m_LastTeamScored = teamWhoScored;
        var touchInfos = i_Ball.GetTouchInfos(teamWhoScored);
        var teamPlayers = teamWhoScored == TeamID.Blue ? BlueTeamPlayers : RedTeamPlayers;
        var goalScoredInfoIndex = -1;
        var goalScoredInfo = new GenericBall.TouchInfo(byte.MaxValue, -1);
        var passInfo = new GenericBall.TouchInfo(byte.MaxValue, -1);
        var minPassTime = float.PositiveInfinity;
        for (int curTouch = 0; curTouch < touchInfos.Count; curTouch++)
        {
            for (int player = 0; player < teamPlayers.Count; player++)
            {
                if (teamPlayers[player].PlayerID == touchInfos[curTouch].m_PlayerID && teamPlayers[player].PlayerID != goalScoredInfo.m_PlayerID)
                {
                    if (goalScoredInfo.m_PlayerID == byte.MaxValue)
                    {
                        goalScoredInfo = touchInfos[curTouch];
                        goalScoredInfoIndex = curTouch;
                    }
                    else
                    {
                        var diffTime = touchInfos[curTouch].m_Time - goalScoredInfo.m_Time;
                        if (Mathf.Abs(curTouch - goalScoredInfoIndex) <= 1 || (diffTime < ASSIST_MAX_TIME && diffTime < minPassTime))
                        {
                            if (goalScoredInfo.m_PlayerID != touchInfos[curTouch].m_PlayerID)
                            {
                                passInfo = touchInfos[curTouch];
                                minPassTime = diffTime;
                            }
                        }
                    }
                }
            }
        }
        //Own goal. Find the closest guy from the other team to the ball.
        if (goalScoredInfo.m_PlayerID == byte.MaxValue)
        {
            var playerClosestToBall = teamPlayers.OrderBy(p => (p.transform.position - i_Ball.transform.position).sqrMagnitude).FirstOrDefault();
            if(playerClosestToBall != null)
            {
                goalScoredInfo.m_PlayerID = playerClosestToBall.PlayerID;
            }
        }
        int playerIDCurling = byte.MaxValue;
        // In hockey, when the conceding team touched last and that touch was a Hit, the last
        // player who pushed that toucher is recorded for the curling achievement.
        if (GameModeManager.CurrentGameMode == GameMode.Hockey)
        {
            //Check if goal was scored by the curling action
            var lastTouchOwn = i_Ball.GetLastTouch(i_TeamID);
            var lastTouchOpp = i_Ball.GetLastTouch(teamWhoScored);
            if (lastTouchOwn.m_Time > lastTouchOpp.m_Time && lastTouchOwn.m_TouchType == GenericBall.TouchType.Hit)
            {
                var pgsOwn = PlayerManager.GetPlayerGameScoreByID(lastTouchOwn.m_PlayerID);
                if (pgsOwn.LastPushingPlayer != byte.MaxValue)
                {
                    playerIDCurling = pgsOwn.LastPushingPlayer;
                }
            }
        }
        m_LastPlayerGoal = goalScoredInfo.m_PlayerID;
        // Online, the result goes to the online layer as bytes; offline, OnGoal runs directly with
        // the same values.
        if (OnlineManager.IsConnected)
        {
            OnlineManager.RemoteSoccerGoal(i_TeamID, (byte)i_Ball.GetBallType, (byte)goalScoredInfo.m_PlayerID, (byte)passInfo.m_PlayerID, i_Ball.IsDoublePoints, i_Ball.transform.position, (byte)playerIDCurling);
        }
        else
        {
            OnGoal(i_TeamID, (int)i_Ball.GetBallType, goalScoredInfo.m_PlayerID, passInfo.m_PlayerID, i_Ball.IsDoublePoints, i_Ball.transform.position, playerIDCurling);
        }
    }

    /// <summary>
    /// i_TeamID is the conceding team and `team` the scorer. A double-points ball adds 2 instead of
    /// 1. Only the modifying instance spawns the next ball, which later pops the queue through
    /// UpdateBallInfos.
    /// </summary>
    public void OnGoal(TeamID i_TeamID, int i_BallType, int i_ScorerID, int i_PasserID, bool i_IsDoublePoints, Vector3 i_BallPos, int i_CurlingPlayerID)
    {
        if (Singleton<GameManager>.Exists() && GameManager.IsInGameState == false)
        {
            return;
        }
		
		SoccerGoalSequence.Play();
		
        var team = TeamIDHelper.GetOpposite(i_TeamID);
        var scoreToAdd = i_IsDoublePoints ? 2 : 1;
        SoccerScoreManager.Instance.AddTeamScore(team, scoreToAdd);
        if (OnlineManager.IsModifiable)
        {
            SpawnNewBall(false, true);
        }
        if (i_ScorerID != byte.MaxValue)
        {
            ((PlayerSoccerScore)PlayerManager.GetPlayerGameScoreByID(i_ScorerID)).OnGoalScored(i_IsDoublePoints);
        }
        if (i_PasserID != byte.MaxValue)
        {
            ((PlayerSoccerScore)PlayerManager.GetPlayerGameScoreByID(i_PasserID)).OnAssist();
        }
        ShowGoalMessage(i_BallPos, i_TeamID, team, i_IsDoublePoints);
        // Soccer-only achievement tracking. It reads the scorer's score after the points were
        // added and compares it with the conceding team's score.
        if (GameModeManager.CurrentGameMode == GameMode.Soccer)
        {
            int teamScore = TeamScoreManager.Instance.GetTeamScore(team);
            if (team == TeamID.Blue)
            {
                if (m_PreviousBlueScore < 10)
                {
                    if (teamScore >= 10 && IsPlayerMineInTeam(team))
                    {
                        AchievementProcess.Process(AchievementID.Soccer_10Goals);
                    }
                    if (m_PreviousBlueScore < teamScore)
                    {
                        m_PreviousBlueScore = teamScore;
                    }
                }
            }
            else
            {
                if (m_PreviousRedScore < 10)
                {
                    if (teamScore >= 10 && IsPlayerMineInTeam(team))
                    {
                        AchievementProcess.Process(AchievementID.Soccer_10Goals);
                    }
                    if (m_PreviousRedScore < teamScore)
                    {
                        m_PreviousRedScore = teamScore;
                    }
                }
            }
            var BallTypeList = team == TeamID.Blue ? m_BlueTeamScoredBallsType : m_RedTeamScoredBallsType;
            if (!BallTypeList.Contains(i_BallType))
            {
                BallTypeList.Add(i_BallType);
                if (BallTypeList.Count == 6 && IsPlayerMineInTeam(team))
                {
                	AchievementProcess.Process(AchievementID.Soccer_ScoreEveryBall);
                }
            }
            // teamScoreAfter is the conceding team's score. With a gap of 5 or more and a local
            // player on the conceding team, the trailing team is stored. Example: conceding 7,
            // scorer 2 gives the scorer's team; scorer 9, conceding 3 gives the conceding team.
            var teamScoreAfter = TeamScoreManager.Instance.GetTeamScore(i_TeamID);
            if (Mathf.Abs(teamScoreAfter - teamScore) >= 5 && IsPlayerMineInTeam(i_TeamID))
            {
                if (teamScore < teamScoreAfter)
                {
                    m_LosingTrailBy5 = (int)team;
                }
                else
                {
                    m_LosingTrailBy5 = (int)i_TeamID;
                }
            }
            if (i_BallType == (int)SoccerBall.BallType.Puck)
            {
                UnlockableManager.AddToPuckScored();
            }
        }
        else
        {
            if (i_CurlingPlayerID != byte.MaxValue)
            {
                var playerCurling = PlayerManager.GetMenuInfoByID(i_CurlingPlayerID);
                if (playerCurling != null && playerCurling.IsMine)
                {
                    Singleton<AchievementManager>.Instance.Add(AchievementID.Hockey_CurlingGoal);
                }
            }
        }
        //Add Image Effect
        if (Singleton<GeneralOptionsManager>.Instance.ImageEffectsEnabled)
        {
            if (GameModeManager.CurrentGameMode == GameMode.Soccer)
            {
                StartCoroutine(LightFlash(team));
            }
        }
    }

    /// <summary>
    /// Captures every Light present when the coroutine starts and ramps its intensity up to 3x.
    /// lightTimer rises 0 to 1 over 0.15 s, then falls back over 1.5 s; at 60 fps that is about 9
    /// frames up and 90 frames down. Lights are then reset to their captured values, and lights
    /// created later are untouched.
    /// </summary>
    IEnumerator LightFlash(TeamID i_TeamID)
    {
        var lights = GameObject.FindObjectsOfType<Light>();
        var initialIntensity = new float[lights.Length];
        for (int i = 0; i < lights.Length; i++)
        {
            initialIntensity[i] = lights[i].intensity;
        }
        float lightTimer = 0.0f;
        float maxTime = 0.15f;
        var increase = true;
        while (true)
        {
            if (increase)
            {
                lightTimer += Time.deltaTime / maxTime;
                if (lightTimer >= 1.0f)
                {
                    maxTime = 1.5f;
                    increase = false;
                }
            }
            else
            {
                lightTimer -= Time.deltaTime / maxTime;
                if (lightTimer <= 0.0f)
                {
                    increase = false;
                    for (int i = 0; i < lights.Length; i++)
                    {
                        lights[i].intensity = initialIntensity[i];
                    }
                    break;
                }
            }
            for (int i = 0; i < lights.Length; i++)
            {
                // Mathf.Lerp clamps t, so an overshoot past 1 or below 0 stays within initial and
                // 3x intensity.
                lights[i].intensity = Mathf.Lerp(initialIntensity[i], initialIntensity[i] * 3.0f, lightTimer);
            }
            yield return ProjectUtils.WaitFrame;
        }
        yield return null;
    }

    /// <summary>
    /// The effect is picked by scoring team and spawned at the ball's height and depth, with x
    /// snapped to the conceding net's goal line. The message object is destroyed after 3 seconds.
    /// </summary>
    public void ShowGoalMessage(Vector3 i_BallPos, TeamID i_CurrentTeam, TeamID i_OppositeTeam, bool i_DoublePoints)
    {
        var fxID = i_OppositeTeam == TeamID.Blue ? "fxSoccer_GoalNormal_TeamA" : "fxSoccer_GoalNormal_TeamB";
        var ballPos = i_BallPos;
        ballPos.x = (i_CurrentTeam == TeamID.Blue) ? m_BlueNet.LinePosition.x : m_RedNet.LinePosition.x;
        Singleton<FXManager>.Instance.Spawn(fxID, ballPos);
        var goMess = Instantiate(i_DoublePoints ? m_GoldenGoalFeedbackPrefab : m_GoalFeedbackPrefab);
        var fm = goMess.GetComponent<FeedbackMessage>();
        fm.SetLabelsMaterial(GetMaterialByType(i_OppositeTeam, i_DoublePoints));
        SoundID soundTG = SoundID.COUNT, soundHG = SoundID.COUNT;
        if (GameModeManager.CurrentGameMode == GameMode.Soccer)
        {
            soundTG = i_DoublePoints == false ? SoundID.sportsball_goal : SoundID.sportsball_goal_golden;
            soundHG = SoundID.sportsball_goal_message;
        }
        else
        {
            soundTG = i_DoublePoints == false ? SoundID.airhockey_goal : SoundID.airhockey_goal_golden;
            soundHG = SoundID.airhockey_goal_message;
        }
        WwiseManager.Play(soundTG);
        WwiseManager.Play(soundHG);
        if (i_DoublePoints)
        {
            fm.SetMessage(LocID.Feedback_Multiplier.ToString(), "2");
        }
        Singleton<WindowManager>.Instance.AddToUI(goMess.transform);
        Destroy(goMess, 3.0f);
    }

    public void RegisterBall(SoccerBall i_Ball)
    {
        m_CurrentBall = i_Ball;
    }

    /// <summary>
    /// Uses the queue head without removing it. Non-initial offline spawns pass UpdateBallInfos to
    /// Reposition, which then pops the head. Non-initial balls appear at a random point from
    /// m_BallSpawnPoints. Offline, recovery is disabled in demo state.
    /// </summary>
    private void SpawnNewBall(bool i_IsInitial = false, bool i_DestroyPrevious = true, int i_Increment = 0)
    {
        if (i_DestroyPrevious && m_CurrentBall != null)
        {
            Spawner.Destroy(m_CurrentBall.gameObject);
        }
        var index = GetNextBallIndex;
        var specialType = GetNextBallType;
        var pos = i_IsInitial ? m_InitialBallSpawnPoint.position : JALVIBEXUtils.Random(m_BallSpawnPoints).position;
        if (OnlineManager.IsConnected)
        {
            m_CurrentBall = Spawner.SpawnSceneObject("Soccer/" + m_BallsPrefab[index].name).GetComponent<SoccerBall>(); //Just the server can start the spawn for prediction.
            m_CurrentBall.RemoteSpawn(index, (int)specialType, pos, i_IsInitial);
        }
        else
        {
            m_CurrentBall = GameObject.Instantiate(m_BallsPrefab[index]);
            m_CurrentBall.SetSpecialType(index, specialType);
            bool isRecover = GameManager.IsInDemoState == false;
            if (i_IsInitial)
            {
                m_CurrentBall.Reposition(pos, false, null, isRecover);
            }
            else
            {
                m_CurrentBall.Reposition(pos, false, UpdateBallInfos, isRecover);
            }
        }
        if (specialType == SoccerBall.SpecialType.DoublePoints)
        {
            WwiseManager.Play(SoundID.ui_golden_double_appears, gameObject);
        }
        m_AIHelper.SetBall(m_CurrentBall);
    }

    /// <summary>
    /// i_BallIndex is the BallType value that m_BallVisualInfos follows.
    /// </summary>
    public Material GetBallMaterial(int i_BallIndex, SoccerBall.SpecialType i_SpecialType)
    {
        if (i_SpecialType == SoccerBall.SpecialType.DoublePoints)
        {
            return m_BallVisualInfos[i_BallIndex].m_GoldenMat;
        }
        return m_BallVisualInfos[i_BallIndex].m_NormalMat;
    }

    /// <summary>
    /// Without a ball the goalie aims at the world origin, clamped to its zone.
    /// </summary>
    public Vector3 GetGoaliePosition(TeamID i_TeamID, out bool i_IsBallInZone)
    {
        var ballPos = m_CurrentBall == null ? Vector3.zero : m_CurrentBall.transform.position;
        var netPosition = i_TeamID == TeamID.Blue ? m_BlueNet.transform.position + m_GoalieLimitOffset : m_RedNet.transform.position - m_GoalieLimitOffset;
        return GetClosestPointFromZone(ballPos, netPosition, out i_IsBallInZone);
    }

    /// <summary>
    /// Tops the queue up to 3 entries. Random.Range with ints excludes its max, so types are drawn
    /// from 0 to COUNT-2. A type equal to the last queued one is shifted: BeachBall moves to the
    /// next enum value, any other to the previous one, so two neighbours never match. On the
    /// initial fill the first entry is always a normal Soccer ball.
    /// </summary>
    protected virtual void FillBallsList(bool i_IsInitial = false)
    {
        while (m_BallInfos.Count < BALLS_PREVIEW_COUNT)
        {
            var ballType = (SoccerBall.BallType)Random.Range(0, (int)SoccerBall.BallType.COUNT - 1);
            var specialType = SoccerBall.SpecialType.Normal;

            if (SettingsManager.IsChaosOn == true)
            {
                specialType = (Random.value <= m_GoldenChance) ? SoccerBall.SpecialType.DoublePoints : SoccerBall.SpecialType.Normal;
            }
            if (m_BallInfos.Count > 0 && ballType == m_BallInfos[m_BallInfos.Count - 1].m_BallType)
            {
                ballType = ballType == SoccerBall.BallType.BeachBall ? ballType + 1 : ballType - 1;
            }
            if (i_IsInitial && m_BallInfos.Count == 0)
            {
                m_BallInfos.Add(new BallInfo(SoccerBall.BallType.Soccer, SoccerBall.SpecialType.Normal));
            }
            else
            {
                m_BallInfos.Add(new BallInfo(ballType, specialType));
            }
        }
    }

    /// <summary>
    /// The HUD is refreshed and the master broadcasts before the head is removed, so both see the
    /// queue as it was before this pop.
    /// </summary>
    public virtual void UpdateBallInfos()
    {
        UpdatePanel();
        if (OnlineManager.IsConnected && OnlineManager.IsMaster)
        {
            SendRemoteBallsInfos();
        }
        m_BallInfos.RemoveAt(0);
        FillBallsList(false);
    }

    /// <summary>
    /// Packs entry k into bytes 2k (ball type) and 2k+1 (special type).
    /// </summary>
    private void SendRemoteBallsInfos()
    {
        var values = new byte[m_BallInfos.Count * 2];
        var valuesIndex = 0; //ValIndex * 2 == bType and valIndex * 2 + 1 = goldenType
        for (int i = 0; i < values.Length; i += 2)
        {
            values[i] = (byte)m_BallInfos[valuesIndex].m_BallType;
            values[i + 1] = (byte)m_BallInfos[valuesIndex].m_SpecialType;
            valuesIndex++;
        }
        OnlineManager.RemoteBallsList(values);
    }

    /// <summary>
    /// Replaces the local queue from the master's bytes; expects an even length, since each pair is
    /// read as i and i + 1.
    /// </summary>
    public void RemoteFillBallsList(byte[] i_BallsInfos)
    {
        m_BallInfos.Clear();
        for (int i = 0; i < i_BallsInfos.Length; i += 2)
        {
            m_BallInfos.Add(new BallInfo((SoccerBall.BallType)i_BallsInfos[i], (SoccerBall.SpecialType)i_BallsInfos[i + 1]));
        }
        UpdatePanel();
    }

    private Material GetMaterialByType(TeamID i_TeamID, bool i_IsGolden)
    {
        if (i_TeamID == TeamID.Blue)
        {
            return !i_IsGolden ? m_FeedbackBlueMat : m_FeedbackGoldBlueMat;
        }
        else
        {
            return !i_IsGolden ? m_FeedbackRedMat : m_FeedbackGoldRedMat;
        }
    }

    /// <summary>
    /// Runs for every added window: it caches the soccer HUD panel (null if the HUD holds another
    /// panel type) and then calls UpdateBallInfos, which also drops the queue head.
    /// </summary>
    private void OnHUDAdded()
    {
        var hud = Singleton<WindowManager>.Instance.GetWindow(WindowID.HUDWindow) as HUDWindow;
        m_HUDPanel = hud.HUDPanel as HUDPanel_Soccer;
        UpdateBallInfos();
    }

    /// <summary>
    /// Icon slot i mirrors queue entry i; it does nothing until a soccer HUD panel is cached.
    /// </summary>
    public void UpdatePanel()
    {
        if (m_HUDPanel != null)
        {
            for (int i = 0; i < m_BallInfos.Count; i++)
            {
                m_HUDPanel.SetIconAt(i, m_BallInfos[i].m_BallType, m_BallInfos[i].m_SpecialType);
            }
        }
    }

    /// <summary>
    /// Clamps the point to a sphere of m_GoalieLimitRadius around the center; the distance used is
    /// the plain magnitude. Example: with radius 9, a ball 15 units away gives the point 9 units
    /// along the same direction, and a ball 4 units away is returned as is. A point exactly on the
    /// center returns the center.
    /// </summary>
    private Vector3 GetClosestPointFromZone(Vector3 i_Point, Vector3 i_Center, out bool i_IsBallInZone)
    {
        var i_PointFromCenter = i_Point - i_Center;
        var i_DistSquareBall = i_PointFromCenter.magnitude;
        i_IsBallInZone = i_DistSquareBall <= m_GoalieLimitRadius;
        var dist = i_IsBallInZone ? i_DistSquareBall : m_GoalieLimitRadius;
        return i_PointFromCenter.normalized * dist + i_Center;
    }

    /// <summary>
    /// True when any human player on the team belongs to the local machine.
    /// </summary>
    private bool IsPlayerMineInTeam(TeamID i_TeamID)
    {
        var team = GetPlayersByTeam(i_TeamID);
        for (int i = 0; i < team.Count; i++)
        {
            if (team[i].IsHuman)
            {
                var menuPlayer = PlayerManager.GetMenuInfoByID(team[i].PlayerID);
                if (menuPlayer != null && menuPlayer.IsMine)
                {
                    return true;
                }
            }
        }
        return false;
    }
    #endregion
}
