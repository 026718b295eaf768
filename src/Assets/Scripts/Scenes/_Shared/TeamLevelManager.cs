/*
 * Level manager for two-team modes. It assigns menu slots to Blue or Red, shuffles the spawn
 * order, disables unused spawn points, spawns each slot at its team's next point and keeps
 * per-team lists of spawned players. Teams come from AutoAssignTeam, which fills the smaller team,
 * or from the tournament pairing of ranked participants. Online clients receive their teams
 * through SetupClientTournamentParticipants, and only the master spawns. SetAvailableIndices must
 * run before SpawnPlayers, because the shuffled m_SpawnIndices and the team fields on menu infos
 * feed CreateTeamPlayer.
 */
using JALVIBEX;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public abstract class TeamLevelManager : LevelManager
{
    [Header("Spawn points")]
    [SerializeField] protected Transform[] m_BlueSpawnPoints = null;
    [SerializeField] protected Transform[] m_RedSpawnPoints = null;

    /// <summary>
    /// True only when the scene's LevelManager is a TeamLevelManager. Instance returns null
    /// otherwise.
    /// </summary>
    public static bool Exists() => SceneSingleton<LevelManager>.m_Instance as TeamLevelManager != null;

    public static new TeamLevelManager Instance => SceneSingleton<LevelManager>.m_Instance as TeamLevelManager;

    /// <summary>
    /// Recounts the humans in the spawned Blue list on every read. RedTeamHumansCount does the same
    /// for Red.
    /// </summary>
    public int BlueTeamHumansCount
    {
        get
        {
            int blueHumansCount = 0;
            for (int i = 0; i < m_BlueTeamPlayers.Count; i++)
            {
                if (m_BlueTeamPlayers[i].IsHuman) blueHumansCount++;
            }
            return blueHumansCount;
        }
    }
    public int RedTeamHumansCount
    {
        get
        {
            int redHumansCount = 0;
            for (int i = 0; i < m_RedTeamPlayers.Count; i++)
            {
                if (m_RedTeamPlayers[i].IsHuman) redHumansCount++;
            }
            return redHumansCount;
        }
    }

    private static TournamentManager.ParticipantInfo[] m_TournamentParticipants = null;
    public static TournamentManager.ParticipantInfo[] TournamentParticipants => m_TournamentParticipants;

    protected List<Player> m_BlueTeamPlayers = new List<Player>();
    public List<Player> BlueTeamPlayers => m_BlueTeamPlayers;
    protected List<Player> m_RedTeamPlayers = new List<Player>();
    public List<Player> RedTeamPlayers => m_RedTeamPlayers;

    /// <summary>
    /// Picks uniformly among opponents that are both alive and touching the ground, and returns
    /// null if none qualify. Any team other than Blue, including NONE, targets the Blue list.
    /// Example: for a Blue caller where only Red indices 0 and 2 qualify, each has a one-in-two
    /// chance.
    /// </summary>
    public Player GetRandomPlayerOppositeTeam(TeamID i_PlayerTeamID)
    {
        m_AvailablePlayerIDs.Clear();
        if (i_PlayerTeamID == TeamID.Blue)
        {
            for (int i = 0; i < m_RedTeamPlayers.Count; i++)
            {
                if (m_RedTeamPlayers[i].IsTouchingGround && m_RedTeamPlayers[i].IsAlive)
                {
                    m_AvailablePlayerIDs.Add(i);
                }
            }

            if (m_AvailablePlayerIDs.Count == 0) return null;
            
            return m_RedTeamPlayers[m_AvailablePlayerIDs[Random.Range(0, m_AvailablePlayerIDs.Count)]];
        }

        for(int i = 0; i < m_BlueTeamPlayers.Count; i++)
        {
            if (m_BlueTeamPlayers[i].IsTouchingGround && m_BlueTeamPlayers[i].IsAlive)
            {
                m_AvailablePlayerIDs.Add(i);
            }
        }

        if (m_AvailablePlayerIDs.Count == 0) return null;

        return m_BlueTeamPlayers[m_AvailablePlayerIDs[Random.Range(0, m_AvailablePlayerIDs.Count)]];
    }

    /// <summary>
    /// Scratch list of indices into the opposing team list, cleared at the start of each pick.
    /// </summary>
    private List<int> m_AvailablePlayerIDs = new List<int>();

    #region Static methods

    /// <summary>
    /// Shuffled spawn order for up to four players per team: entry k is the spawn point index for a
    /// team's k-th player. Because it is static, a rematch reuses the previous order.
    /// </summary>
    private static int[] m_SpawnIndices = new int[4];

    /// <summary>
    /// Any ID not found in the Red list, including unknown IDs, is reported as Blue.
    /// </summary>
    public TeamID GetTeamID(int i_PlayerID)
    {
        if (m_RedTeamPlayers.Any(p => p.PlayerID == i_PlayerID))
            return TeamID.Red;
        return TeamID.Blue;
    }

    /// <summary>
    /// Returns the live list rather than a copy. NONE returns the Red list.
    /// </summary>
    public List<Player> GetPlayersByTeam(TeamID i_Team)
    {
        if (i_Team == TeamID.Blue)
            return m_BlueTeamPlayers;
        return m_RedTeamPlayers;
    }

    /// <summary>
    /// Gives the player's position within its team list, or -1 if the player is not on that team.
    /// </summary>
    public int GetPlayerIDInTeam(int i_PlayerID, TeamID i_TeamID)
    {
        List<Player> teamMembers = GetPlayersByTeam(i_TeamID);
        for (int i = 0; i < teamMembers.Count; i++)
        {
            if (teamMembers[i].PlayerID == i_PlayerID)
                return i;
        }
        return -1;
    }

    /// <summary>
    /// Counts menu infos, humans and CPUs, already assigned to the team. It reads the lobby data,
    /// not spawned players.
    /// </summary>
    public static int GetTeamPlayersCount(TeamID i_TeamID)
    {
        if(i_TeamID == TeamID.NONE)
        {
            return 0;
        }

        List<MenuPlayerInfo> playerInfos = PlayerManager.MenuPlayerInfos;
        List<MenuPlayerInfo> cpuInfos = PlayerManager.MenuCPUInfos;
        int cnt = 0;

        for (int i = playerInfos.Count - 1; i >= 0; i--)
        {
            if (playerInfos[i].TeamID == i_TeamID)
            {
                cnt++;
            }
        }

        for (int i = cpuInfos.Count - 1; i >= 0; i--)
        {
            if (cpuInfos[i].m_TeamID == i_TeamID)
            {
                cnt++;
            }
        }

        return cnt;
    }

    /// <summary>
    /// Counts the slots already on a team and leaves them alone. It then gives each unassigned
    /// human, followed by each CPU, to the smaller team, with a coin flip on ties. Example: with 1
    /// Blue, 0 Red and two unassigned humans, the first goes Red (1–1) and the second is a coin
    /// flip. Online without i_ForceLocal, the choice is sent through OnlineManager.SetPlayerTeam
    /// instead of being written locally, but the local counts still advance.
    /// </summary>
    public static void AutoAssignTeam(bool i_ForceLocal = false)
    {
        // The lists are copied so that RemoveAt leaves PlayerManager's lists intact. The infos
        // themselves are shared, so local team writes reach them.
        List<MenuPlayerInfo> playerInfos = new List<MenuPlayerInfo>();
        playerInfos.AddRange(PlayerManager.MenuPlayerInfos);
        List<MenuPlayerInfo> cpuInfos = new List<MenuPlayerInfo>();
        cpuInfos.AddRange(PlayerManager.MenuCPUInfos);

        int blueCount = 0, redCount = 0;
        for (int i = playerInfos.Count - 1; i >= 0; i--)
        {
            if (playerInfos[i].TeamID == TeamID.Blue)
            {
                blueCount += 1;
                playerInfos.RemoveAt(i);
            }
            else if (playerInfos[i].TeamID == TeamID.Red)
            {
                redCount += 1;
                playerInfos.RemoveAt(i);
            }
        }

        for (int i = cpuInfos.Count - 1; i >= 0; i--)
        {
            if (cpuInfos[i].m_TeamID == TeamID.Blue)
            {
                blueCount += 1;
                cpuInfos.RemoveAt(i);
            }
            else if (cpuInfos[i].m_TeamID == TeamID.Red)
            {
                redCount += 1;
                cpuInfos.RemoveAt(i);
            }
        }

        while (playerInfos.Count > 0)
        {
            MenuPlayerInfo toAssign = JALVIBEXUtils.RandomRemove(playerInfos);
            // Blue when Red is ahead, or on a tie with probability of about one half.
            if (redCount > blueCount || (blueCount == redCount && Random.value <= 0.5f))
            {
                if (OnlineManager.IsConnected && !i_ForceLocal)
                {
                    Debug.LogError("TeamLEvel Auto, P" + (toAssign.m_PlayerID + 1) + " to Blue Team");
                    OnlineManager.SetPlayerTeam(toAssign.m_PlayerID, TeamID.Blue);
                }
                else
                {
                    toAssign.m_TeamID = TeamID.Blue;
                }
                blueCount += 1;
            }
            else
            {
                if (OnlineManager.IsConnected && !i_ForceLocal)
                {
                    Debug.LogError("TeamLEvel Auto, P" + (toAssign.m_PlayerID + 1) + " to Red Team");
                    OnlineManager.SetPlayerTeam(toAssign.m_PlayerID, TeamID.Red);
                }
                else
                {
                    toAssign.m_TeamID = TeamID.Red;
                }
                redCount += 1;
            }
        }

        // CPUs are placed only after all humans, starting from the counts the humans left, so they
        // fill the shorter side.
        while (cpuInfos.Count > 0)
        {
            MenuPlayerInfo toAssign = JALVIBEXUtils.RandomRemove(cpuInfos);
            if (redCount > blueCount || (blueCount == redCount && Random.value <= 0.5f))
            {
                if (OnlineManager.IsConnected && !i_ForceLocal)
                {
                    Debug.LogError("TeamLEvel Auto, P" + (toAssign.m_PlayerID + 1) + " to Blue Team");
                    OnlineManager.SetPlayerTeam(toAssign.m_PlayerID, TeamID.Blue);
                }
                else
                {
                    toAssign.m_TeamID = TeamID.Blue;
                }
                blueCount += 1;
            }
            else
            {
                if (OnlineManager.IsConnected && !i_ForceLocal)
                {
                    Debug.LogError("TeamLEvel Auto, P" + (toAssign.m_PlayerID + 1) + " to Blue Red");
                    OnlineManager.SetPlayerTeam(toAssign.m_PlayerID, TeamID.Red);
                }
                else
                {
                    toAssign.m_TeamID = TeamID.Red;
                }
                redCount += 1;
            }
        }
    }

    #endregion

    #region Virtual methods

    public override void SetAvailableIndices(List<MenuPlayerInfo> i_PlayerInfos, List<MenuPlayerInfo> i_CPUInfos)
    {
        // Only a new match reshuffles the spawn order. A rematch keeps the static order from
        // before.
        if (!GameManager.IsRematch) // No re-randomization of spawn points
        {
            List<int> availableIndices = new List<int>();
            for (int i = 0; i < m_SpawnIndices.Length; i++)
                availableIndices.Add(i);

            // Draws random entries without replacement from 0..3, which makes m_SpawnIndices a
            // permutation.
            for (int i = 0; i < m_SpawnIndices.Length; i++)
            {
                int spawnIndex = JALVIBEXUtils.RandomRemove(availableIndices);
                m_SpawnIndices[i] = spawnIndex;
            }
        }
        // In a tournament, teams are assigned here only offline, and no spawn points are disabled
        // on this path.
        if (Singleton<GameManager>.Exists() && Singleton<GameManager>.Instance.IsInTournament)
        {
            if (!OnlineManager.IsConnected)
                TournamentTeamAssignation();
        }
        else // Failsafe
        {
            // Offline, unassigned slots get teams first, so the counts below cover every slot.
            if (!OnlineManager.IsConnected)
                AutoAssignTeam();

            int blueCount = GetTeamPlayersCount(TeamID.Blue);
            int redCount = GetTeamPlayersCount(TeamID.Red);

            // Disabling super useless spawn point
            for (int i = 0; i < 4; i++)
            {
                // Hides the spawn points beyond each team's size, using the same shuffled indices.
                // Example: with 3 Blue players, the Blue point at m_SpawnIndices[3] is disabled
                // and the active points are exactly those CreateTeamPlayer will use.
                if (i >= blueCount) m_BlueSpawnPoints[m_SpawnIndices[i]].gameObject.SetActive(false);
                if (i >= redCount) m_RedSpawnPoints[m_SpawnIndices[i]].gameObject.SetActive(false);
            }
        }
    }

    public override void SpawnPlayers(List<MenuPlayerInfo> i_PlayerInfos, List<MenuPlayerInfo> i_CPUInfos)
    {
        // Online clients return without creating players. Only the master spawns.
        if (OnlineManager.IsConnected && !OnlineManager.IsMaster) return;

        // Pool of controller IDs 0..7. Each created player removes its own ID.
        List<int> availablePlayers = new List<int>();
        for (int i = 0; i <= 7; i++)
        {
            availablePlayers.Add(i);
        }

        // Humans spawn before CPUs, so within each team humans take the earlier entries of
        // m_SpawnIndices.
        for (int i = 0; i < i_PlayerInfos.Count; i++)
        {
            CreateTeamPlayer(i_PlayerInfos[i], m_BlueSpawnPoints, m_RedSpawnPoints, ref availablePlayers, m_SpawnIndices);
        }

        for (int i = 0; i < i_CPUInfos.Count; i++)
        {
            CreateTeamPlayer(i_CPUInfos[i], m_BlueSpawnPoints, m_RedSpawnPoints, ref availablePlayers, m_SpawnIndices);
        }
    }

    /// <summary>
    /// Pairs ranked participants from the outside in: rank i goes with rank n-1-i, and successive
    /// pairs alternate between a random first team and its opposite. When the number of pairs is
    /// odd, the last pair is split across the teams. Example with 6 participants and Blue first: 0
    /// and 5 go Blue, 1 and 4 go Red, then 2 goes Red and 3 goes Blue, three per team. With an odd
    /// count, the middle participant gets no team and its slot in m_TournamentParticipants stays
    /// null.
    /// </summary>
    public static void TournamentTeamAssignation()
    {
        TournamentManager.ParticipantInfo[] participants = TournamentManager.SortedParticipantInfos;
        int nbParticipants = participants.Length;

        int top = nbParticipants / 2;
        TeamID firstTeamID = Random.value <= 0.5f ? TeamID.Blue : TeamID.Red;
        TeamID secondTeamID = firstTeamID.GetOpposite();

        m_TournamentParticipants = new TournamentManager.ParticipantInfo[nbParticipants];
        for (int i = 0; i < top; i++)
        {
            TeamID currentTeamID = i % 2 == 0 ? firstTeamID : secondTeamID;

            int bottomID = nbParticipants - i - 1;
            if (top % 2 == 1 && i == top - 1)
            {
                PlayerManager.GetMenuInfoByID(participants[i].m_PlayerID, true, true).m_TeamID = secondTeamID;
                PlayerManager.GetMenuInfoByID(participants[bottomID].m_PlayerID, true, true).m_TeamID = firstTeamID;
            }
            else
            {
                PlayerManager.GetMenuInfoByID(participants[i].m_PlayerID, true, true).m_TeamID = currentTeamID;
                PlayerManager.GetMenuInfoByID(participants[bottomID].m_PlayerID, true, true).m_TeamID = currentTeamID;
            }

            m_TournamentParticipants[i] = participants[i];
            m_TournamentParticipants[bottomID] = participants[bottomID];
        }
    }

    /// <summary>
    /// Applies teams received as parallel byte arrays, casting i_TeamIDs[i] to TeamID for
    /// participant i_ParticipantsID[i]. The stored array takes entries in order from
    /// SortedParticipantInfos rather than looking them up by the received IDs.
    /// </summary>
    public static void SetupClientTournamentParticipants(byte[] i_ParticipantsID, byte[] i_TeamIDs)
    {
        var participants = TournamentManager.SortedParticipantInfos;

        m_TournamentParticipants = new TournamentManager.ParticipantInfo[i_ParticipantsID.Length];
        for (int i = 0; i < i_ParticipantsID.Length; i++)
        {
            PlayerManager.GetMenuInfoByID(i_ParticipantsID[i], true, true).m_TeamID = (TeamID)i_TeamIDs[i];
            m_TournamentParticipants[i] = participants[i];
        }
    }

    /// <summary>
    /// A player's spawn point is its team's next shuffled index, chosen by how many teammates
    /// already exist, so a team holds at most four players, the length of m_SpawnIndices. A slot
    /// with no team is logged and skipped, returning null.
    /// </summary>
    protected virtual Player CreateTeamPlayer(MenuPlayerInfo i_PlayerInfo, Transform[] i_BlueSpawnPoints, Transform[] i_RedSpawnPoints,
        ref List<int> i_AvailablePlayers, int[] i_SpawnIndices)
    {
        TeamID teamID = i_PlayerInfo.m_TeamID;
        Transform spawnPoint = null;
        if (teamID == TeamID.Blue) spawnPoint = i_BlueSpawnPoints[i_SpawnIndices[m_BlueTeamPlayers.Count]];
        else if (teamID == TeamID.Red) spawnPoint = i_RedSpawnPoints[i_SpawnIndices[m_RedTeamPlayers.Count]];
        else
        {
            Debug.LogError("Team not set for Player " + i_PlayerInfo.ControllerID);
            return null;
        }
        i_AvailablePlayers.Remove(i_PlayerInfo.ControllerID);


        // Humans are created through PlayerManager and CPUs through CreateAIPlayer. Adding the
        // result to its team list advances the spawn index for the next teammate.
        Player p = i_PlayerInfo.m_IsHuman ? PlayerManager.CreatePlayer(i_PlayerInfo, spawnPoint) : CreateAIPlayer(i_PlayerInfo, spawnPoint);

        AddTeamPlayer(p, teamID);


        return p;
    }

    /// <summary>
    /// Players with team NONE are added to neither list.
    /// </summary>
    public void AddTeamPlayer(Player i_Player, TeamID i_TeamID)
    {
        if (i_TeamID == TeamID.Blue)
            m_BlueTeamPlayers.Add(i_Player);
        else if (i_TeamID == TeamID.Red)
            m_RedTeamPlayers.Add(i_Player);
    }

    #endregion
}
