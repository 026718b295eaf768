/*
 * Keeps track of every player from menu to match: humans and CPUs selected in menus sit in two
 * static lists of MenuPlayerInfo, and spawned characters sit in a static list of InGamePlayerInfo.
 * Menu code fills the menu lists through AddPlayerReady, the swap methods, CreateCPUInfos or
 * CreateOnlinePlayerInfos. StartPlayerCreation then has LevelManager spawn them through
 * CreatePlayer, which instantiates the character, attaches control and game-mode components, and
 * registers it in the in-game list. Queries and removals then search that in-game list. Because
 * the lists are static, they are shared by every caller whether or not the singleton instance is
 * alive, and only the Reset methods empty them.
 */
using JALVIBEX;
using Photon.Pun;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

public class PlayerManager : Singleton<PlayerManager>
{
    public const int MAX_NB_OF_PLAYERS = 8;
    public const int DEFAULT_NB_OF_PLAYERS = 6;

    /// <summary>
    /// Written only by LockPlayers and read only through PlayersLocked.
    /// </summary>
    private static bool m_LockPlayers = false;
    /// <summary>
    /// Total seats in the match, humans plus CPUs. A value of 0 or less makes UpdateParticipants
    /// fall back to DEFAULT_NB_OF_PLAYERS.
    /// </summary>
    private static int m_Participants = 0;
    /// <summary>
    /// Static, so subscriptions survive the instance. Raised with true when a CPU becomes human and
    /// false for the reverse, along with the PlayerID.
    /// </summary>
    private static Action<bool, int> m_OnPlayerJoined;
    private Action m_OnPlayersCreated;
    private Action m_OnAllPlayersAdded;
    private Action m_OnAllPlayersRemoved;
    /// <summary>
    /// Raised by RemovePlayer for every removal except the last remaining player, which raises
    /// m_OnAllPlayersRemoved instead.
    /// </summary>
    private Action<int, TeamID> m_OnPlayerRemoved;
    /// <summary>
    /// Loaded lazily by GetNumberSpriteAt and unloaded at the end of StartPlayerCreation, so a
    /// later call loads it again.
    /// </summary>
    private static UIData m_NumberData;
    private Action m_OnPlayersNewPosition;
    private static List<InGamePlayerInfo> m_InGamePlayers = new List<InGamePlayerInfo>();
    private static List<MenuPlayerInfo> m_MenuPlayerInfos = new List<MenuPlayerInfo>();
    private static List<MenuPlayerInfo> m_MenuCPUInfos = new List<MenuPlayerInfo>();
    /// <summary>
    /// One slot per possible player; GetAvailablePlayerIndex returns the first slot still false.
    /// </summary>
    private bool[] m_ActivePlayers = new bool[MAX_NB_OF_PLAYERS];

    public static List<InGamePlayerInfo> InGamePlayers => m_InGamePlayers;
    public static bool AreAllPlayersHuman => MenuCPUInfos.Count == 0;
    public static bool PlayersLocked => m_LockPlayers;
    public static int Participants => m_Participants;
    /// <summary>
    /// Seats left for CPUs once humans are counted. Offline, humans are the ready menu players;
    /// online, they are OnlineManager.TotalPlayers. Example: 6 participants and 2 ready players
    /// give 4 CPUs.
    /// </summary>
    public static int CPU
    {
        get
        {
            if (!OnlineManager.IsConnected)
            {
                return m_Participants - GetPlayersReadyCount();
            }
            else
            {
                return m_Participants - OnlineManager.TotalPlayers;
            }
        }
    }
    public static List<MenuPlayerInfo> MenuPlayerInfos => m_MenuPlayerInfos;
    public static List<MenuPlayerInfo> MenuCPUInfos => m_MenuCPUInfos;
    public static bool OnlyHumans => m_MenuCPUInfos.Count == 0;
    public static bool OnlyOneHuman => m_MenuPlayerInfos.Count == 1;
    public static int TotalPlayers => m_MenuPlayerInfos.Count + m_MenuCPUInfos.Count;



    /// <summary>
    /// Loads the character-selection UIData on first use so the sprite lookup always has data to
    /// read.
    /// </summary>
    public static Sprite GetNumberSpriteAt(int i_ColorID)
    {
        if (m_NumberData == null)
        {
            m_NumberData = UIData.Load<UIData>(UIID.CharacterSelection_Player);
        }

        return m_NumberData.GetSpriteAt(i_ColorID);
    }



    /// <summary>
    /// Counts players whose IsOutOfLife is false. The result is true when one or none remain, so it
    /// is also true for an empty list.
    /// </summary>
    public bool LastPlayerAlive()
    {
        int aliveCount = 0;
        for (int i = 0; i < m_InGamePlayers.Count; i++)
        {
            aliveCount += m_InGamePlayers[i].m_Player.IsOutOfLife ? 0 : 1;
        }
        return aliveCount <= 1;
    }
    /// <summary>
    /// Linear search that returns the first entry with this joining ID, or null.
    /// </summary>
    public static InGamePlayerInfo GetPlayerInfoByJoinID(int i_JoinID)
    {
        for (int i = 0; i < m_InGamePlayers.Count; i++)
        {
            if (m_InGamePlayers[i].m_JoiningID == i_JoinID)
            {
                return m_InGamePlayers[i];
            }
        }
        return null;
    }
    /// <summary>
    /// Human infos are searched before CPU infos, so a human wins if both lists hold the ID. With
    /// the default flags only humans are searched; null means no match in the searched lists.
    /// </summary>
    public static MenuPlayerInfo GetMenuInfoByID(int i_PlayerID, bool i_Players = true, bool i_CPU = false)
    {
        if (i_Players)
        {
            for (int i = 0; i < m_MenuPlayerInfos.Count; i++)
            {
                if (m_MenuPlayerInfos[i].m_PlayerID == i_PlayerID)
                {
                    return m_MenuPlayerInfos[i];
                }
            }
        }

        if (i_CPU)
        {
            for (int i = 0; i < m_MenuCPUInfos.Count; i++)
            {
                if (m_MenuCPUInfos[i].m_PlayerID == i_PlayerID)
                {
                    return m_MenuCPUInfos[i];
                }
            }
        }
        return null;
    }
    /// <summary>
    /// Returns the first in-game player with this ID, or null. AreAllPlayersSpawned relies on that
    /// null.
    /// </summary>
    public static Player GetPlayerByID(int i_PlayerID)
    {
        for (int i = 0; i < m_InGamePlayers.Count; i++)
        {
            if (m_InGamePlayers[i].m_Player.PlayerID == i_PlayerID)
            {
                return m_InGamePlayers[i].m_Player;
            }
        }
        return null;
    }
    public static Player GetPlayerByController(int i_ControllerID)
    {
        for (int i = 0; i < m_InGamePlayers.Count; i++)
        {
            if (m_InGamePlayers[i].m_Player.ControllerID == i_ControllerID)
            {
                return m_InGamePlayers[i].m_Player;
            }
        }
        return null;
    }
    public bool ContainPlayer(int i_PlayerID)
    {
        for (int i = 0; i < m_InGamePlayers.Count; i++)
        {
            if (m_InGamePlayers[i].m_Player.PlayerID == i_PlayerID)
            {
                return true;
            }
        }
        return false;
    }
    public static PlayerGameScore GetPlayerGameScoreByID(int i_PlayerID)
    {
        for (int i = 0; i < m_InGamePlayers.Count; i++)
        {
            if (m_InGamePlayers[i].m_Player.PlayerID == i_PlayerID)
            {
                return m_InGamePlayers[i].m_Player.GameScore;
            }
        }
        return null;
    }
    /// <summary>
    /// Returns the largest distance over every ordered pair, so each pair is measured twice. The
    /// result is 0 when fewer than two players exist.
    /// </summary>
    public float DistanceBetweenPlayers()
    {
        float dist = 0f;
        if (m_InGamePlayers.Count > 1)
        {
            for (int i = 0; i < m_InGamePlayers.Count; i++)
            {
                for (int j = 0; j < m_InGamePlayers.Count; j++)
                {
                    if (i != j)
                    {
                        float distBetweenPlayers = Vector3.Distance(m_InGamePlayers[i].m_Player.transform.position, m_InGamePlayers[j].m_Player.transform.position);
                        if (distBetweenPlayers > dist)
                        {
                            dist = distBetweenPlayers;
                        }
                    }
                }
            }
        }

        return dist;
    }



    private void Start()
    {
        // Limits Photon logging to errors once the manager starts.
        PhotonNetwork.LogLevel = PunLogLevel.ErrorsOnly;
    }



    /// <summary>
    /// Static, unlike the other Register methods, so menu code can subscribe without an instance.
    /// </summary>
    public static void RegisterOnPlayerJoined(Action<bool, int> i_Action)
    {
        m_OnPlayerJoined += i_Action;
    }
    public static void UnregisterOnPlayerJoined(Action<bool, int> i_Action)
    {
        m_OnPlayerJoined -= i_Action;
    }
    public void RegisterOnPlayersCreated(Action i_Action)
    {
        m_OnPlayersCreated += i_Action;
    }
    public void UnregisterOnPlayersCreated(Action i_Action)
    {
        m_OnPlayersCreated -= i_Action;
    }
    public void RegisterOnPlayerRemoved(Action<int, TeamID> i_Action)
    {
        m_OnPlayerRemoved += i_Action;
    }
    public void UnregisterOnPlayerRemoved(Action<int, TeamID> i_Action)
    {
        m_OnPlayerRemoved -= i_Action;
    }
    public void RegisterOnAllPlayerKilled(Action i_Action)
    {
        m_OnAllPlayersRemoved += i_Action;
    }
    public void UnregisterOnAllPlayerKilled(Action i_Action)
    {
        m_OnAllPlayersRemoved -= i_Action;
    }
    public static void LockPlayers(bool i_Lock)
    {
        m_LockPlayers = i_Lock;
    }



    public Player GetRandomPlayerByTeamID(TeamID i_TeamID)
    {
        return JALVIBEXUtils.Random(m_InGamePlayers.Where(playerInfo => playerInfo.TeamID == i_TeamID).Select(playerInfo => playerInfo.m_Player));
    }
    /// <summary>
    /// Picks among living players other than the given one.
    /// </summary>
    public Player GetRandomPlayerByID(int i_PlayerID)
    {
        return JALVIBEXUtils.Random(m_InGamePlayers.Where(playerInfo => playerInfo.PlayerID != i_PlayerID && playerInfo.m_Player.IsAlive).Select(playerInfo => playerInfo.m_Player));
    }
    /// <summary>
    /// Sorts by squared distance, which keeps the same order as true distance without a square
    /// root. Returns null through FirstOrDefault when no other player exists.
    /// </summary>
    public Player GetClosestPlayerFrom(int i_PlayerID)
    {
        Player curPlayer = GetPlayerByID(i_PlayerID);
        return m_InGamePlayers.Where(playerInfo => playerInfo.PlayerID != i_PlayerID).Select(playerInfo => playerInfo.m_Player).OrderBy(player => (player.transform.position - curPlayer.transform.position).sqrMagnitude).FirstOrDefault();
    }



    /// <summary>
    /// Spawning happens only when OnlineManager.IsModifiable, but the creation callbacks and camera
    /// release run on every call. Subscribers therefore fire even on clients that did not spawn
    /// anything.
    /// </summary>
    public void StartPlayerCreation()
    {
        if (OnlineManager.IsModifiable)
        {
            LevelManager.Instance.SpawnPlayers(m_MenuPlayerInfos, m_MenuCPUInfos);
        }

        if (m_OnPlayersCreated != null)
        {
            m_OnPlayersCreated();
        }

        CameraHandler.Instance.RemoveInitialFocus();

        if (m_NumberData != null)
        {
            UIData.Unload(m_NumberData);
            m_NumberData = null;
        }
    }
    public static Player CreatePlayer(MenuPlayerInfo i_PlayerInfo, Transform i_StartPosition)
    {
        return CreatePlayer(i_PlayerInfo, i_StartPosition.position, i_StartPosition.rotation);
    }
    /// <summary>
    /// Returns null without spawning when the session is not modifiable. On success, the new player
    /// is already in the in-game list.
    /// </summary>
    public static Player CreatePlayer(MenuPlayerInfo i_PlayerInfo, Vector3 i_StartPosition, Quaternion i_StartRotation)
    {
        if (!OnlineManager.IsModifiable)
        {
            return null;
        }

        GameObject playerGO = null;

        if (OnlineManager.IsConnected)
        {
            // The roster must be loaded before GetDataIndex can turn the spawn data into an index
            // for the network payload.
            CharacterSelector.LoadRoster();

            // Instantiation data sent with the networked spawn. Its order is positional, so
            // anything reading it depends on this exact sequence.
            object[] data = new object[]
            {
                i_PlayerInfo.m_PlayerID,
                i_PlayerInfo.m_ControllerID,
                i_PlayerInfo.m_SpawnData.m_ColorScheme,
                CharacterSelector.GetDataIndex(i_PlayerInfo.m_SpawnData),
                i_StartPosition,
                i_StartRotation,
                i_PlayerInfo.m_IsHuman,
                i_PlayerInfo.m_TeamID,
                i_PlayerInfo.m_OnlineID,
                i_PlayerInfo.m_SpawnData.m_SetID,
                i_PlayerInfo.m_SpawnData.m_AlternateColorID
            };

            // The resource path repeats the prefab name as folder and file. A prefab named Knight
            // gives Character/Knight/Knight.
            string player = i_PlayerInfo.m_SpawnData.m_CharacterData.Prefab.name;
            playerGO = Spawner.Spawn($"Character/{player}/{player}", i_StartPosition, i_StartRotation, data);
        }
        else
        {
            playerGO = Instantiate(i_PlayerInfo.m_SpawnData.m_CharacterData.Prefab, i_StartPosition, i_StartRotation);
        }

        // The prefab is expected to carry a Player component. Components are added before Setup,
        // and the list entry is added last.
        Player player_comp = playerGO.GetComponent<Player>();

        AddNeededPlayerComponent(playerGO, i_PlayerInfo);

        player_comp.Setup(i_PlayerInfo.m_PlayerID, i_PlayerInfo.ControllerID, i_PlayerInfo.m_SpawnData.m_ColorScheme, i_PlayerInfo.m_SpawnData.m_CharacterData, i_StartPosition, i_StartRotation, i_PlayerInfo.m_IsHuman, i_PlayerInfo.m_TeamID, i_PlayerInfo.m_OnlineID);

        AddInGamePlayer(player_comp);

        return player_comp;
    }
    public static void AddInGamePlayer(Player i_Player)
    {
        m_InGamePlayers.Add(new InGamePlayerInfo(i_Player));
    }

    /// <summary>
    /// With i_OnlyAI set, the control and score components are skipped and only the mode's AI
    /// behaviour is added for non-humans. Modes missing from the switch get only the control
    /// component.
    /// </summary>
    public static void AddNeededPlayerComponent(GameObject i_PlayerGO, MenuPlayerInfo i_PlayerInfo, bool i_OnlyAI = false)
    {
        if (!i_OnlyAI)
        {
            if (i_PlayerInfo.m_IsHuman)
            {
                // Online, a human owned by another client gets controller -1, so local input never
                // drives that character.
                int controllerID = OnlineManager.IsConnected && !i_PlayerInfo.IsMine ? -1 : i_PlayerInfo.ControllerID;
                i_PlayerGO.AddComponent<HumanControl>().Setup(controllerID);
            }
            else
            {
                i_PlayerGO.AddComponent<AIControl>();
            }
        }

        switch (GameModeManager.CurrentGameMode)
        {
            case GameMode.PerfectStorm:
                if (!i_PlayerInfo.m_IsHuman)
                {
                    i_PlayerGO.AddComponent<PerfectStormAIBehaviour>().Setup(i_PlayerInfo.PlayerID, i_PlayerInfo.TeamID);
                }

                if (!i_OnlyAI)
                {
                    i_PlayerGO.AddComponent<PlayerTrophyScore>();
                }

                break;

            case GameMode.Soccer:
            case GameMode.Hockey:
                if (!i_PlayerInfo.m_IsHuman)
                {
                    i_PlayerGO.AddComponent<SoccerAIBehaviour>().Setup(i_PlayerInfo.PlayerID, i_PlayerInfo.TeamID);
                }

                if (!i_OnlyAI)
                {
                    i_PlayerGO.AddComponent<PlayerSoccerScore>();
                }

                break;

            case GameMode.Dodgeball:
                if (!i_PlayerInfo.m_IsHuman)
                {
                    i_PlayerGO.AddComponent<DodgeballAIBehaviour>().Setup(i_PlayerInfo.PlayerID, i_PlayerInfo.TeamID);
                }

                if (!i_OnlyAI)
                {
                    i_PlayerGO.AddComponent<PlayerDodgeballScore>();
                }

                break;

            case GameMode.SnowBallFight:
                if (!i_PlayerInfo.m_IsHuman)
                {
                    i_PlayerGO.AddComponent<SnowballAIBehaviour>().Setup(i_PlayerInfo.PlayerID, i_PlayerInfo.TeamID);
                }

                if (!i_OnlyAI)
                {
                    i_PlayerGO.AddComponent<PlayerSnowballScore>();
                }

                break;

            case GameMode.Collector:
                if (!i_PlayerInfo.m_IsHuman)
                {
                    i_PlayerGO.AddComponent<CollectorAIBehaviour>().Setup(i_PlayerInfo.PlayerID, i_PlayerInfo.TeamID);
                }

                if (!i_OnlyAI)
                {
                    i_PlayerGO.AddComponent<PlayerCollectorScore>();
                }

                break;
        }
    }
    /// <summary>
    /// Same search as GetPlayerByID, but it returns the info wrapper so RemovePlayer can read its
    /// TeamID.
    /// </summary>
    public InGamePlayerInfo GetInGamePlayerByID(int i_PlayerID)
    {
        for (int i = 0; i < m_InGamePlayers.Count; i++)
        {
            if (m_InGamePlayers[i].PlayerID == i_PlayerID)
            {
                return m_InGamePlayers[i];
            }
        }
        return null;
    }
    /// <summary>
    /// Callbacks fire before the entry leaves the list, so listeners can still look the player up.
    /// When this is the last player, only the all-removed event fires and the per-player event is
    /// skipped. An unknown ID just logs a warning.
    /// </summary>
    public void RemovePlayer(int i_PlayerID)
    {
        InGamePlayerInfo inGame = GetInGamePlayerByID(i_PlayerID);
        if (inGame != null)
        {
            if (m_InGamePlayers.Count <= 1)
            {
                if (m_OnAllPlayersRemoved != null)
                {
                    m_OnAllPlayersRemoved();
                }
            }
            else if (m_OnPlayerRemoved != null)
            {
                m_OnPlayerRemoved(i_PlayerID, inGame.TeamID);
            }

            m_InGamePlayers.Remove(inGame);
        }
        else
        {
            Debug.LogWarning("Couldn't remove player since it doesn't exist in the list");
        }
    }



    /// <summary>
    /// Returns the index of the first free slot, or -1 when all MAX_NB_OF_PLAYERS slots are taken.
    /// </summary>
    private int GetAvailablePlayerIndex()
    {
        for (int i = 0; i < m_ActivePlayers.Length; i++)
        {
            if (!m_ActivePlayers[i])
            {
                return i;
            }
        }
        return -1;
    }



    public void ResetParticipants()
    {
        m_Participants = 0;
    }
    public void ForceParticipants(int i_Participants)
    {
        m_Participants = i_Participants;
    }
    /// <summary>
    /// The seat count moves in steps of two. Its lower bound is the human count rounded up to even,
    /// and the result is passed to Wrap with that bound and MAX_NB_OF_PLAYERS. With i_UpdateOnly,
    /// it is only re-fitted to the current human count.
    /// </summary>
    public void UpdateParticipants(bool i_Increase, bool i_UpdateOnly = false)
    {
        int currentUnmodifiablePlayers = OnlineManager.IsConnected ? OnlineManager.TotalPlayers : GetPlayersReadyCount();
        // An odd human count is rounded up so the floor stays even like the steps. Example: 3
        // humans give a floor of 4.
        if (currentUnmodifiablePlayers % 2 == 1) currentUnmodifiablePlayers ++;

        // Treats 0 or less as unset. Example: after ResetParticipants, increasing goes 0 to 6 and
        // then to 8.
        if (m_Participants <= 0) m_Participants = DEFAULT_NB_OF_PLAYERS;
        if (!i_UpdateOnly)
        {
            if (i_Increase)
            {
                m_Participants += 2;
            }
            else
            {
                m_Participants -= 2;
            }
        }

        m_Participants = m_Participants.Wrap(currentUnmodifiablePlayers, MAX_NB_OF_PLAYERS);
    }

    /// <summary>
    /// A count of 0 or less means fill every CPU seat from CPU. All existing CPU infos are
    /// discarded first, then that many random ones are added with no team.
    /// </summary>
    public static void CreateCPUInfos(int i_NbOfCPU = -1)
    {
        i_NbOfCPU = i_NbOfCPU <= 0 ? CPU : i_NbOfCPU;
        // Walks backwards so RemoveAt does not shift entries that are still to be visited. A CPU's
        // character index is released only when no human uses the same PlayerID.
        for (int i = m_MenuCPUInfos.Count - 1; i >= 0; i--)
        {
            if (!m_MenuPlayerInfos.Any((info) => info.PlayerID == m_MenuCPUInfos[i].m_PlayerID))
            {
                CharacterSelector.ResetIndexAt(m_MenuCPUInfos[i].m_PlayerID, m_MenuCPUInfos[i].m_SpawnData);
            }

            m_MenuCPUInfos.RemoveAt(i);
        }
        for (int i = 0; i < i_NbOfCPU; i++)
        {
            m_MenuCPUInfos.Add(CreateRandomMenuPlayerInfo(TeamID.NONE));
        }
    }
    /// <summary>
    /// The same info object moves from the CPU list to the human list, with its flag and controller
    /// changed in place. Returns null when no CPU has this ID; the tournament flag below is updated
    /// either way.
    /// </summary>
    public static MenuPlayerInfo SwapCPUToPlayer(int i_PlayerID, int i_ControllerID)
    {
        MenuPlayerInfo infoToReturn = null;
        for (int i = m_MenuCPUInfos.Count - 1; i >= 0; i--)
        {
            if (m_MenuCPUInfos[i].m_PlayerID == i_PlayerID)
            {
                infoToReturn = m_MenuCPUInfos[i];
                infoToReturn.m_IsHuman = true;
                infoToReturn.m_ControllerID = i_ControllerID;

                m_MenuPlayerInfos.Add(infoToReturn);
                m_MenuCPUInfos.RemoveAt(i);
                if (m_OnPlayerJoined != null)
                {
                    m_OnPlayerJoined(true, infoToReturn.PlayerID);
                }
                break;
            }
        }

        if (Singleton<GameManager>.Exists() && Singleton<GameManager>.Instance.IsInTournament)
        {
            TournamentManager.ParticipantInfo[] participants = TournamentManager.ParticipantInfos;
            for (int i = 0; i < participants.Length; i++)
            {
                if (participants[i].m_PlayerID == i_PlayerID)
                {
                    participants[i].m_IsHuman = true;
                    break;
                }
            }
        }

        return infoToReturn;
    }
    /// <summary>
    /// Mirror of SwapCPUToPlayer. The controller becomes -1, which is the value CPUs use elsewhere
    /// in this class.
    /// </summary>
    public static MenuPlayerInfo SwapPlayerToCPU(int i_PlayerID)
    {
        MenuPlayerInfo infoToReturn = null;
        for (int i = m_MenuPlayerInfos.Count - 1; i >= 0; i--)
        {
            if (m_MenuPlayerInfos[i].m_PlayerID == i_PlayerID)
            {
                infoToReturn = m_MenuPlayerInfos[i];
                infoToReturn.m_IsHuman = false;
                infoToReturn.m_ControllerID = -1;

                m_MenuCPUInfos.Add(infoToReturn);
                m_MenuPlayerInfos.RemoveAt(i);
                if (m_OnPlayerJoined != null)
                {
                    m_OnPlayerJoined(false, infoToReturn.PlayerID);
                }
                break;
            }
        }

        if (Singleton<GameManager>.Exists() && Singleton<GameManager>.Instance.IsInTournament)
        {
            TournamentManager.ParticipantInfo[] participants = TournamentManager.ParticipantInfos;
            for (int i = 0; i < participants.Length; i++)
            {
                if (participants[i].m_PlayerID == i_PlayerID)
                {
                    participants[i].m_IsHuman = false;
                    break;
                }
            }
        }

        return infoToReturn;
    }

    /// <summary>
    /// Adds a human without checking for duplicates, so the same PlayerID can be added twice.
    /// </summary>
    public static void AddPlayerReady(int i_PlayerID, int i_ControllerID, SpawnData i_SpawnData = default, TeamID i_TeamID = TeamID.NONE)
    {
        m_MenuPlayerInfos.Add(new MenuPlayerInfo(i_PlayerID, i_ControllerID, i_SpawnData, true, i_TeamID));
    }
    /// <summary>
    /// Does nothing when no ready player has this ID.
    /// </summary>
    public void SetPlayerReadyData(int i_PlayerID, SpawnData i_SpawnData)
    {
        MenuPlayerInfo readyInfo = GetMenuPlayerInfoByPlayerID(i_PlayerID);
        if (readyInfo != null)
        {
            readyInfo.m_SpawnData = i_SpawnData;
        }
    }
    /// <summary>
    /// Removes only the first match. Returns false when the ID is not in the human list.
    /// </summary>
    public static bool RemovePlayerReady(int i_PlayerID)
    {
        for (int i = 0; i < m_MenuPlayerInfos.Count; i++)
        {
            if (m_MenuPlayerInfos[i].PlayerID == i_PlayerID)
            {
                m_MenuPlayerInfos.RemoveAt(i);
                return true;
            }
        }

        return false;
    }
    public static MenuPlayerInfo GetMenuPlayerInfoByPlayerID(int i_PlayerID)
    {
        for (int i = 0; i < m_MenuPlayerInfos.Count; i++)
        {
            if (m_MenuPlayerInfos[i].PlayerID == i_PlayerID)
            {
                return m_MenuPlayerInfos[i];
            }
        }

        return null;
    }
    /// <summary>
    /// Online, the OnlineID must also match, so another client's player on the same controller
    /// index is ignored. Offline, any controller match counts.
    /// </summary>
    public static MenuPlayerInfo GetMenuPlayerInfoByControllerIndex(int i_ControllerID)
    {
        for (int i = 0; i < m_MenuPlayerInfos.Count; i++)
        {
            if (m_MenuPlayerInfos[i].ControllerID == i_ControllerID)
            {
                if (!OnlineManager.IsConnected || m_MenuPlayerInfos[i].m_OnlineID == OnlineManager.OnlineID)
                {
                    return m_MenuPlayerInfos[i];
                }
            }
        }

        return null;
    }
    /// <summary>
    /// Unlike GetMenuPlayerInfoByControllerIndex, this does not check OnlineID.
    /// </summary>
    public static bool MenuPlayerContains(int i_ControllerID)
    {
        foreach (MenuPlayerInfo info in m_MenuPlayerInfos)
        {
            if (info.ControllerID == i_ControllerID)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// The PlayerID comes from the next random available character-selector index, and controller
    /// -1 marks it as not human.
    /// </summary>
    public static MenuPlayerInfo CreateRandomMenuPlayerInfo(TeamID i_TeamID)
    {
        return new MenuPlayerInfo(CharacterSelector.GetRandomAvailableIndex(), -1, CharacterSelector.GetRandomData(), false, i_TeamID);
    }



    public static int GetPlayersReadyCount()
    {
        return m_MenuPlayerInfos.Count;
    }
    public static bool AreAllPlayersReady()
    {
        // True only when the human list holds exactly MAX_NB_OF_PLAYERS entries; CPUs are not
        // counted.
        return m_MenuPlayerInfos.Count == MAX_NB_OF_PLAYERS;
    }
    public static bool IsAnyPlayerReady()
    {
        return m_MenuPlayerInfos.Count > 0;
    }
    /// <summary>
    /// Every human and CPU menu info needs a spawned player with the same ID. With both lists empty
    /// this returns true.
    /// </summary>
    public static bool AreAllPlayersSpawned()
    {
        for (int i = 0; i < m_MenuPlayerInfos.Count; i++)
        {
            if (GetPlayerByID(m_MenuPlayerInfos[i].m_PlayerID) == null)
            {
                return false;
            }
        }

        for (int i = 0; i < m_MenuCPUInfos.Count; i++)
        {
            if (GetPlayerByID(m_MenuCPUInfos[i].m_PlayerID) == null)
            {
                return false;
            }
        }

        return true;
    }
    public static void ResetAllPlayers()
    {
        m_MenuPlayerInfos.Clear();
        m_MenuCPUInfos.Clear();
        ResetInGamePlayers();
    }
    /// <summary>
    /// Releases character indices like CreateCPUInfos but walks forward and clears the list once at
    /// the end.
    /// </summary>
    public static void ResetCPUMenuInfos()
    {
        for (int i = 0; i < m_MenuCPUInfos.Count; i++)
        {
            if (!m_MenuPlayerInfos.Any((info) => info.PlayerID == m_MenuCPUInfos[i].m_PlayerID))
            {
                CharacterSelector.ResetIndexAt(m_MenuCPUInfos[i].m_PlayerID, m_MenuCPUInfos[i].m_SpawnData);
            }
        }
        m_MenuCPUInfos.Clear();
    }
    /// <summary>
    /// Clears team assignments only; the lists keep their entries.
    /// </summary>
    public static void ResetCurrentMenuInfos()
    {
        for (int i = 0; i < m_MenuPlayerInfos.Count; i++)
        {
            m_MenuPlayerInfos[i].m_TeamID = TeamID.NONE;
        }

        for (int i = 0; i < m_MenuCPUInfos.Count; i++)
        {
            m_MenuCPUInfos[i].m_TeamID = TeamID.NONE;
        }
    }
    public static void ResetInGamePlayers()
    {
        m_InGamePlayers.Clear();
    }

    /// <summary>
    /// Rebuilds both menu lists from room data, replacing whatever local menu state existed.
    /// </summary>
    public void CreateOnlinePlayerInfos()
    {
        CharacterSelector.LoadRoster();

        m_MenuPlayerInfos.Clear();
        m_MenuCPUInfos.Clear();

        List<OnlineManager.LocalPlayerInfo> localInfos = OnlineManager.AllLocalInfos;

        byte[] characterIDs = OnlineManager.RoomCharacterIDs;
        byte[] colorIDs = OnlineManager.RoomColorIDs;

        for (int i = 0; i < localInfos.Count; i++)
        {
            MenuPlayerInfo info = new MenuPlayerInfo();
            info.m_IsHuman = true;
            info.m_PlayerID = localInfos[i].m_PlayerID;
            info.m_ControllerID = localInfos[i].m_ControllerID;
            info.m_TeamID = TeamID.NONE;
            // Human character and color IDs are read from room arrays indexed by PlayerID, so each
            // array must be longer than the largest PlayerID.
            info.m_SpawnData = CharacterSelector.GetDataAt(characterIDs[info.m_PlayerID], colorIDs[info.m_PlayerID]);
            info.m_OnlineID = localInfos[i].m_OnlineID;
            m_MenuPlayerInfos.Add(info);
        }

        byte[] cpuPlayerIDs = OnlineManager.RoomCPUPlayerIDs;

        byte[] cpuCharacterIDs = OnlineManager.RoomCPUCharacterIDs;
        byte[] cpuColorIDs = OnlineManager.RoomCPUColorIDs;

        // CPU arrays are parallel and indexed by position. The loop stops at the first entry equal
        // to 255, so later entries are ignored.
        for (int i = 0; i < cpuPlayerIDs.Length; i++)
        {
            if (cpuPlayerIDs[i] == 255) break;
            MenuPlayerInfo info = new MenuPlayerInfo();
            info.m_IsHuman = false;
            info.m_PlayerID = cpuPlayerIDs[i];
            info.m_ControllerID = -1;
            info.m_TeamID = TeamID.NONE;
            info.m_SpawnData = CharacterSelector.GetDataAt(cpuCharacterIDs[i], cpuColorIDs[i]);

            // CPU infos take this client's OnlineID.
            info.m_OnlineID = OnlineManager.OnlineID;
            m_MenuCPUInfos.Add(info);
        }
    }
}
