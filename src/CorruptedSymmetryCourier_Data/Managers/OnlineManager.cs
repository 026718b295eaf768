/*
 * Runs the online multiplayer flow over Photon PUN. It covers connecting, browsing and joining
 * rooms, the tournament setup screen, character and team selection, synchronised scene loading,
 * and relaying in-game events between clients. A state machine (m_SM) is ticked from Update only
 * after StartFlow; its enter callbacks open the window for each stage, from local player setup
 * through lobby, tournament, character selection and team selection to gameplay. Shared data lives
 * in Photon room custom properties, such as settings and per-slot character, colour, lock and CPU
 * arrays, which the master client writes for the most part. Each client's player properties hold
 * parallel arrays of its local player IDs, controller IDs and team IDs, plus its scene-loaded
 * flags. The master reacts to property-change callbacks to renumber duplicate IDs, keep the
 * participant count and release loading barriers, while [PunRPC] methods named by the string
 * constants carry one-off commands to all or other clients.
 */
using ExitGames.Client.Photon;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

using JALVIBEX;

using Hashtable = ExitGames.Client.Photon.Hashtable;
using Player = Photon.Realtime.Player;
using Photon.Pun;
using TMPro;
using Photon.Realtime;
using System.Linq;

public class OnlineManager : Singleton<OnlineManager>, ILobbyCallbacks
{
    // Room properties
    public const string STATE_KEY = "s";
    /// <summary>
    /// Room custom property keys. GetRoomProperty unboxes with a direct cast, so a value must be
    /// read back as exactly the type it was written with: GAME_MODE_KEY is written as a byte and
    /// read as GetRoomProperty&lt;byte&gt;, while PARTICIPANTS_KEY is written as the int 6 and read
    /// as int.
    /// </summary>
    public const string GAME_MODE_KEY = "gm";
    public const string GAME_RULES = "gr";
    public const string TIME_KEY = "t";
    public const string STOCK_KEY = "stk";
    public const string TOURNAMENT_NB_OF_GAMES = "tng";
    public const string GAME_LENGTH_KEY = "gl";
    public const string PARTICIPANTS_KEY = "p";
    public const string PARTICIPANTS_DIFFICULTY_KEY = "pd";
    public const string CHAOS_MODE_KEY = "cm";
    public const string POWERUPS_KEY = "pu";
    public const string HOST_NAME_KEY = "hnk";
    public const string PASSWORD_KEY = "pass";
    public const string MAX_PLAYERS = "maxp";
    public const string TOTAL_PLAYERS = "totp";
    private const string CONFIRMATION = "conf";
    private const string CHARACTERS_ID = "charid";
    private const string COLOR_ID = "colorid";
    private const string LOCKED_COLORS = "lockcol";
    private const string CPU_PLAYER_IDS = "cpup";
    private const string CPU_CHARACTER_IDS = "cpuchar";
    private const string CPU_COLOR_IDS = "cpuc";
    private const string TOURNAMENT_PAGE = "top";
    private const string READY_PLAYERS = "rpid";

    // Player properties - Indexed using player ID
    private const string PLAYER_ID_KEY = "prid";
    /// <summary>
    /// Per-client player property keys. PLAYER_ID_KEY, CONTROLLER_ID_KEY and TEAM_ID_KEY hold byte
    /// arrays of equal length, one entry per local player on that client, so index c in all three
    /// describes the same person. The scene and countdown keys hold bools that the master reads as
    /// barriers.
    /// </summary>
    private const string CONTROLLER_ID_KEY = "ctrlid";
    private const string TEAM_ID_KEY = "teamid";
    private const string EMPTY_SCENE_LOADED = "esl";
    private const string GAMEPLAY_SCENE_LOADED = "gsl";
    private const string CUTSCENE_LOADED = "cutl";
    private const string READY_COUNTDOWN = "rcount";
    private const string NAME_ID = "nameid";

    // Remote events
    private const string GO_TO_CHARACTER_SELECTION = "OnGoToCharacterSelection";
    /// <summary>
    /// RPC names. PhotonView.RPC looks up the receiving method by its name, so each string must
    /// match a [PunRPC] method below exactly, or the call will not reach it.
    /// </summary>
    private const string CLOSE_CHARACTER_SELECTION = "CloseCharacterSelection";
    private const string LOAD_GAME = "OnLoadGame";
    private const string ON_GAME_LOADED = "OnGameLoaded";
    private const string ON_CUTSCENE_LOADED = "OnCutsceneLoaded";
    private const string END_TUTORIAL = "EndTutorial";
    private const string GO_TO_COUNTDOWN = "GoToCountdown";
    private const string UPDATE_ALL = "UpdateAll";
    private const string UPDATE_CS_WINDOW = "UpdateCSWindow";
    private const string LOAD_LOBBY = "LoadLobby";
    private const string RETURN_DONE = "ReturnDone";
    private const string COLOR_PROCESS = "MasterColorProcess";
    private const string START_TOURNAMENT = "StartTournament";
    private const string TOURNAMENT_END = "OnTournamentGameEnd";
    private const string GO_TO_NEXT_GAME = "GoToNextTournamentGame";
    private const string SPAWN_FX = "SpawnRespawnFX";
    private const string REMOTE_SPAWN_EVENT = "SpawnEvent";
    private const string REMOTE_ADD_SCORE = "AddScore";
    private const string REMOTE_ADD_STAT = "AddStat";
    private const string REMOTE_PROCESS_MVP = "ProcessMVP";
    private const string REMOTE_SPLASH = "WaterSplash";
    private const string REMOTE_GOAL = "OnSoccerGoal";
    private const string REMOTE_UPDATE_BALLS_LIST = "UpdateBallsList";
    private const string REMOTE_ON_ACE = "OnAce";
    private const string ORB_IN_TUBE = "OnOrbInTube";
    private const string ROUND_OVER = "OnRoundOver";

    /// <summary>
    /// Name passed to Spawner.Spawn once every client has loaded the gameplay scene.
    /// </summary>
    private const string ONLINE_SCENE_SYNCER = "OnlineSceneSyncer";

    // Internal
    private const string ROOM_TYPE = "rt";
    /// <summary>
    /// ROOM_TYPE values. Public rooms are found through JoinRandomRoom by matching ROOM_TYPE and
    /// MAX_PLAYERS; private rooms also publish PASSWORD_KEY in the lobby listing.
    /// </summary>
    private const string PUBLIC_ROOM = "pub";
    private const string PRIVATE_ROOM = "pvt";

    /// <summary>
    /// Static flow flags that survive scene loads and are shared through the singleton.
    /// m_IsDisconnecting stays true from a disconnect until the next OnConnectedToMaster while
    /// connecting; m_StartLoading marks the two-step game load; m_IsReturning marks the trip back
    /// to the main menu; m_StartGame blocks a client's back button once the host starts.
    /// </summary>
    private static bool m_IsDisconnecting = false;
    private static bool m_IsGoingToLobby = false;
    private static bool m_StartLoading = false;
    private static bool m_CreatingPrivateRoom = false;
    private static bool m_IsConnecting = false;
    private static bool m_ReturnToCS = false;
    private static bool m_StartFlow = false;
    private static bool m_IsReturning = false;
    private static bool m_StartGame = false;
    private static bool m_IsWaiting = false;
    private static bool m_IsRematch = false;
    private static bool m_IsJoiningRoom = false;
    private static bool m_MasterSwitched = false;
    /// <summary>
    /// Pool for GetRandomName, which redraws until it gets an entry that no player in the room
    /// already uses as its NAME_ID.
    /// </summary>
    private static readonly string[] RANDOM_NAMES =
    {
        "Mad Jo", "SG 37", "Ham Sam", "Cobra", "Jimbo", "Maniac", "Turbo", "Tempest", "Vorta", "Hunter", "Midnight", "Sabre", "Octane", "Titan",
        "Dream Storm", "Void", "Phantom", "Mack", "Fruit Cake", "Miles", "Hurricane", "Nacho Kid", "Mangle", "Rave", "Gator",
        "Chaz", "Cyclops", "Trickster", "Shadow", "Hypersonic", "Tornado", "Wind Breaker", "Captain", "The Thinker", "Shivers", "Sly Dog",
        "The Beast", "The Brave", "Beautiful", "Treasure", "Blossom", "Cherry", "Guacamole", "Calamity", "Brownie", "El Dorado", "Unicorn", "Catfish", "Buddy", "Grumpy", "Cranky"
    };
    /// <summary>
    /// Free-slot count the random matchmaking is asking for. It starts at the local player count
    /// and OnJoinRandomFailed raises it one step at a time up to 7.
    /// </summary>
    private static int m_PlayersCountTest = 0;
    private static int[] m_ColorsToUpdate = new int[8];
    private static float m_ColorUpdateTimer = 0.0f;

    /// <summary>
    /// Players on this machine, each tied to a controller. Their count decides how many slots this
    /// client claims in SetupPlayerProperties and the room capacity checks.
    /// </summary>
    private static List<LocalPlayerInfo> m_Infos = new List<LocalPlayerInfo>();
    /// <summary>
    /// m_InitialRoomsList is the merged lobby listing in first-seen order; m_RoomsList is a copy
    /// that can be re-sorted without losing that order.
    /// </summary>
    private static List<RoomInfo> m_RoomsList = new List<RoomInfo>();
    private static List<RoomInfo> m_InitialRoomsList = new List<RoomInfo>();
    /// <summary>
    /// One scratch table shared by SetRoomProperty and SetRoomPropertyBatch. Each call clears it
    /// first, so a call sends only the keys it was given.
    /// </summary>
    private static Hashtable m_TempHashTable = new Hashtable();
    private static string m_RoomNameToJoin = "";
    private static string m_RoomPassword = "";

    /// <summary>
    /// Records whether each player ID is currently customizing its colour. MasterColorProcess and
    /// OnRoomPropertiesUpdate read it when settling colour locks.
    /// </summary>
    private static List<ColorProcessInfo> m_ColorProcessInfos = new List<ColorProcessInfo>();
    private static List<int> m_DuplicatePlayerIDs = new List<int>();

    /// <summary>
    /// Copied into PhotonNetwork.GameVersion and AppSettings.AppVersion before connecting, so it
    /// decides which other clients this build is matched with.
    /// </summary>
    [SerializeField]
    private string m_GameVersion = "1.1";

    /// <summary>
    /// Loaded on entering LocalPlayers and unloaded on leaving it.
    /// </summary>
    private static UISpriteControllerData m_ControllerIconsData;

    // Photon
    private static PhotonView m_PhotonView = null;

    public static bool IsConnected { get { return PhotonNetwork.IsConnected; } }
    public static bool IsMaster { get { return PhotonNetwork.IsMasterClient;} }
    /// <summary>
    /// True when offline or when this client is master, so settings edits are allowed either in
    /// local play or by the host.
    /// </summary>
    public static bool IsModifiable { get { return !PhotonNetwork.IsConnected || PhotonNetwork.IsMasterClient; } }
    public static bool IsWaiting { get { return m_IsWaiting; } }
    public static bool IsGoingToLobby { get { return m_IsGoingToLobby; } }
    public static bool IsJoiningRoom { get { return m_IsJoiningRoom; } }
    public static int RoomParticipants { get { return GetRoomProperty<int>(OnlineManager.PARTICIPANTS_KEY); } }
    public static bool StartGame { get { return m_StartGame; } }
    /// <summary>
    /// Counts connected clients, whereas TotalPlayers counts the local players on all of them: two
    /// clients with 2 and 3 local players give 2 here and 5 there.
    /// </summary>
    public static int PlayerInstances { get { return PhotonNetwork.PlayerList.Length; } }
    public static int OnlineID { get { return PhotonNetwork.LocalPlayer.ActorNumber; } }
    public static bool IsInOnlineMode { get { return m_StartFlow; } }
    public static int LocalPlayerInfosCount { get { return m_Infos.Count; } }
    public static UISpriteControllerData ControllerIconsData { get { return m_ControllerIconsData; } }
    public static List<LocalPlayerInfo> LocalPlayerInfos { get { return m_Infos; } }

    /// <summary>
    /// Builds one entry per local player on every client. Clients are sorted with the master last
    /// (false orders before true) and the rest by actor number. The team field is always 0 here,
    /// not read from TEAM_ID_KEY.
    /// </summary>
    public static List<LocalPlayerInfo> AllLocalInfos
    {
        get
        {
            List<LocalPlayerInfo> infos = new List<LocalPlayerInfo>();

            // ThenBy keeps the order stable across clients: with actors 1 (master), 2 and 3, the
            // order is 2, 3, 1.
            var unsortedInfos = PhotonNetwork.PlayerList.OrderBy((info) => { return info.IsMasterClient; }).ThenBy((info) => { return info.ActorNumber; });
            Player[] sortedInfos = unsortedInfos.ToArray();

            for (int i = 0; i < sortedInfos.Length; i++)
            {
                byte[] playerIDs = GetPlayerProperty<byte[]>(PLAYER_ID_KEY, sortedInfos[i]);
                byte[] controllerIDs = GetPlayerProperty<byte[]>(CONTROLLER_ID_KEY, sortedInfos[i]);
                byte[] teamIDS = GetPlayerProperty<byte[]>(TEAM_ID_KEY, sortedInfos[i]);

                // Ignore the messed up player infos
                if (playerIDs != null)
                {
                    for (int c = 0; c < playerIDs.Length; c++)
                    {
                        // The controller array is indexed with the same c as the player ID array,
                        // relying on the two being written together in SetupPlayerProperties.
                        infos.Add(new LocalPlayerInfo(playerIDs[c], controllerIDs[c], sortedInfos[i].ActorNumber, 0));
                    }
                }
            }

            return infos;
        }
    }

    public static List<RoomInfo> RoomsList { get { return m_RoomsList; } }
    /// <summary>
    /// False as soon as any local player on any client still holds byte.MaxValue, which ResetTeams
    /// and SetupPlayerProperties use to mean no team chosen.
    /// </summary>
    public static bool AllPlayersInTeams
    {
        get
        {
            Player[] playerInfos = PhotonNetwork.PlayerList;

            for (int i = 0; i < playerInfos.Length; i++)
            {
                byte[] teams = GetPlayerProperty<byte[]>(TEAM_ID_KEY, playerInfos[i]);

                foreach(byte team in teams)
                {
                    if(team == byte.MaxValue)
                    {
                        return false;
                    }
                }
            }

            return true;
        }
    }

    private List<byte> m_PlayersIDSCheck = new List<byte>();

    private bool IsInTournamentSelection { get { return m_SM.CurrentState == (int)State.Tournament; } }
    public bool IsInCharacterSelection { get { return m_SM.CurrentState == (int)State.CharacterSelection; } }
    public bool IsInTeamSelection { get { return m_SM.CurrentState == (int)State.TeamSelection; } }
    public static bool IsInGameplay { get { return m_SM.CurrentState == (int)State.Gameplay; } }
    public static int TotalPlayersConnectedToMaster { get { return PhotonNetwork.CountOfPlayers; } }

    /// <summary>
    /// Sums the lengths of every client's PLAYER_ID_KEY array. Clients whose property is not set
    /// yet count as zero.
    /// </summary>
    public static int TotalPlayers
    {
        get
        {
            Player[] infos = PhotonNetwork.PlayerList;
            int total = 0;
            for (int i = 0; i < infos.Length; i++)
            {
                byte[] ids = GetPlayerProperty<byte[]>(PLAYER_ID_KEY, infos[i]);
                if (ids != null)
                {
                    total += ids.Length;
                }
            }

            return total;
        }
    }

    public static int Ping { get { return PhotonNetwork.GetPing(); } }
    public static float PingSeconds { get { return PhotonNetwork.GetPing() * 0.001f; } }

    /// <summary>
    /// Room-wide flag. OnRoomPropertiesUpdate copies every change of it into m_IsWaiting on each
    /// client.
    /// </summary>
    public static bool Confirming
    {
        get
        {
            return GetRoomProperty<bool>(CONFIRMATION);
        }
        set
        {
            SetRoomProperty(CONFIRMATION, value);
        }
    }

    public static byte[] RoomColorsLocked { get { return GetRoomProperty<byte[]>(LOCKED_COLORS); } }
    public static byte[] RoomCharacterIDs { get { return GetRoomProperty<byte[]>(CHARACTERS_ID); } }
    public static byte[] RoomColorIDs { get { return GetRoomProperty<byte[]>(COLOR_ID); } }
    public static byte[] RoomCPUPlayerIDs { get { return GetRoomProperty<byte[]>(CPU_PLAYER_IDS); } }
    public static byte[] RoomCPUCharacterIDs { get { return GetRoomProperty<byte[]>(CPU_CHARACTER_IDS); } }
    public static byte[] RoomCPUColorIDs { get { return GetRoomProperty<byte[]>(CPU_COLOR_IDS); } }

    /// <summary>
    /// Reads NAME_ID from the master client's player properties, so it is null until the master has
    /// run SetupPlayerProperties.
    /// </summary>
    public static string HostName
    {
        get
        {
            Player p = PhotonNetwork.MasterClient;
            string username = GetPlayerProperty<string>(NAME_ID, p);
            
            return username;
        }
    }

    /// <summary>
    /// When connected, finds the client that owns the given player ID and names it after that
    /// client's username. Otherwise it uses the localized player letter if i_DisplayP is set, or
    /// the local username. An ID that no client holds returns an empty string.
    /// </summary>
    public static string GetNameByID(int i_PlayerID, int i_DisplayP = -1, bool i_DisableRoomPlayers = false)
    {
        if (IsConnected && !i_DisableRoomPlayers)
        {
            Player[] infos = PhotonNetwork.PlayerList;
            for (int i = 0; i < infos.Length; i++)
            {
                byte[] playerIDS = GetPlayerProperty<byte[]>(PLAYER_ID_KEY, infos[i]);
                string username = GetPlayerProperty<string>(NAME_ID, infos[i]);

                for (int p = 0; p < playerIDS.Length; p++)
                {
                    if (playerIDS[p] == i_PlayerID)
                    {
                        // The position is counted from the client's first ID: for IDs [3,4], ID 4
                        // gives 1 and becomes "Name (1)", while ID 3 gives 0 and stays the bare
                        // name.
                        int displayP = playerIDS[p] - playerIDS[0];
                        return GetClientUsername(username, displayP);
                    }
                }
            }
        }
        else
        {
            // i_DisableRoomPlayers lets a caller take this path even while connected.
            if (i_DisplayP != -1)
            {
                return LocalizationManager.GetString(LocID.UI_PlayerLetter, i_DisplayP.ToString());
            }
            else
            { 
                return GetClientUsername(Username, i_PlayerID);                
            }           
        }

        return "";
    }

    public static string Username { get { return SteamManager.UserName; } }

    /// <summary>
    /// Adds the number in brackets only for positive values, so a client's first local player shows
    /// the plain username.
    /// </summary>
    public static string GetClientUsername(string i_Username, int i_PlayerID = 0)
    {
        if(i_PlayerID > 0)
        {
            i_Username += " (" + i_PlayerID + ")";
        }
        return i_Username;
    }
    

    /// <summary>
    /// Returns one display name per local player on every client, in PlayerList order, with the
    /// same bracketed numbering as GetNameByID.
    /// </summary>
    public static List<string> GetAllPlayerNames
    {
        get
        {
            List<string> names = new List<string>();
            Player[] infos = PhotonNetwork.PlayerList;
            for (int i = 0; i < infos.Length; i++)
            {
                byte[] playerIDS = GetPlayerProperty<byte[]>(PLAYER_ID_KEY, infos[i]);

                // Ignore the messed up player infos
                if (playerIDS != null)
                {
                    string username = GetPlayerProperty<string>(NAME_ID, infos[i]);
                    for (int p = 0; p < playerIDS.Length; p++)
                    {
                        int displayP = playerIDS[p] - playerIDS[0];
                        string name = GetClientUsername(username, displayP);
                        names.Add(name);
                    }
                }
            }

            return names;
        }
    }

    /// <summary>
    /// Caches the PhotonView that every RPC below goes through and builds the state machine before
    /// any flow starts.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        // The static m_PhotonView is taken from the singleton instance, so RPCs sent from static
        // methods still reach the instance methods marked [PunRPC].
        m_PhotonView = PhotonView.Get(Singleton<OnlineManager>.Instance);

        PhotonNetwork.AutomaticallySyncScene = true; // Clients will sync when loading the game scene

        InitSM();

        // OnSceneLoaded reports each finished scene load as a player property, which drives the
        // master's loading barriers.
        SceneManager.sceneLoaded += OnSceneLoaded;

        for (int i = 0; i < m_ColorsToUpdate.Length; i++)
        {
            m_ColorsToUpdate[i] = -1;
        }
    }

    private void Start()
    {   
    }

    /// <summary>
    /// Ticks the state machine only while the online flow runs. During character selection it also
    /// reconciles colours every 0.2 seconds.
    /// </summary>
    private void Update()
    {
        if (m_StartFlow)
        {
            m_SM.UpdateSM();
        }

        // The window is fetched lazily because it only exists after OnCharacterSelectionEnter has
        // added it.
        if(!IsInTournamentSelection && IsInCharacterSelection)
        {
            if(m_CSW == null)
            {
                m_CSW = Singleton<WindowManager>.Instance.GetWindow<CharacterSelectionWindow>(WindowID.CharacterSelectionWindow);
            }

            if(m_CSW != null)
            {
                m_UpdateWindowTimer -= Time.deltaTime;
                if(m_UpdateWindowTimer <= 0.0f)
                {
                    m_UpdateWindowTimer = 0.2f;
                    // Cloned so the loop works on a snapshot and never edits the array held in the
                    // room's property cache.
                    byte[] lockedColors = (byte[])GetRoomProperty<byte[]>(LOCKED_COLORS).Clone();

                    for (int i = 0; i < lockedColors.Length; i++)
                    {
                        PlayerJoin_Online player = m_CSW.GetPlayerJoinOnline(i);

                        if(player != null && (player.IsCustomizing || player.IsReady))
                        {
                            // A locked colour wins. When a slot's shown colour differs from its
                            // lock, only the master pushes the lock to that join's owner, so the
                            // correction is sent once rather than by every client.
                            if (lockedColors[i] != byte.MaxValue)
                            {
                                if (player.ColorScheme != lockedColors[i] && IsMaster)
                                {
                                    player.SendColorChangeToOwner(lockedColors[i], false);
                                }
                            }
                            else if (player.ColorScheme != -1 || player.ColorScheme != byte.MaxValue)
                            {
                                // When the slot has no lock, only the owning client resends its
                                // colour and ends its own customization, which releases that join
                                // from the customizing state.
                                if (player.IsMine)
                                {
                                    player.SendColorChangeToOwner(player.ColorScheme, false);
                                    player.SetCustomization(false);
                                    player.ResetCustomization();
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Guarded so that a second call does not re-enter LocalPlayers and reopen its window.
    /// </summary>
    public void StartFlow()
    {
        if (!m_StartFlow)
        {
            m_StartFlow = true;
            ChangeState(State.LocalPlayers);
        }
    }

    /// <summary>
    /// Also clears the local players, so the next StartFlow begins with an empty roster.
    /// </summary>
    public void StopFlow()
    {
        ChangeState(State.Idle);
        m_StartFlow = false;
        ResetLocalPlayerInfos();
    }

    /// <summary>
    /// Writes a team array of byte.MaxValue to every player in the room. The array length comes
    /// from this client's local player count, not from each target's own PLAYER_ID_KEY length.
    /// </summary>
    public static void ResetTeams()
    {
        byte[] teamIDs = new byte[m_Infos.Count];
        for (int i = 0; i < teamIDs.Length; i++)
        {
            teamIDs[i] = byte.MaxValue;
        }

        Hashtable playerProps = new Hashtable() { { TEAM_ID_KEY, null } };
        playerProps[TEAM_ID_KEY] = teamIDs;

        foreach (Player player in PhotonNetwork.PlayerList)
        {
            player.SetCustomProperties(playerProps);
        }
    }

    /// <summary>
    /// Normally just publishes the given character and colour arrays. After a master switch it
    /// instead clears every slot at or beyond the current player count, re-runs
    /// SetupPlayerProperties for this client and clears m_MasterSwitched. With 8 slots and 3
    /// players left, slots 3 to 7 become byte.MaxValue.
    /// </summary>
    public static void SetupRoom(byte[] i_CharIDs, byte[] i_ColorIDs)
    {
        if (m_MasterSwitched)
        {
            List<LocalPlayerInfo> infos = AllLocalInfos;
            byte[] chars = RoomCharacterIDs;
            byte[] cols = RoomColorIDs;

            // chars is read from the room cache without Clone, so these writes change that cached
            // array before the batch is sent.
            for (int i = 0; i < chars.Length; i++)
            {
                if (i >= infos.Count)
                {
                    chars[i] = byte.MaxValue;
                    cols[i] = byte.MaxValue;
                }
            }

            SetRoomPropertyBatch(new RoomProp(CHARACTERS_ID, chars), new RoomProp(COLOR_ID, cols));
            SetupPlayerProperties();
            m_MasterSwitched = false;
            return;
        }

        SetRoomPropertyBatch(new RoomProp(CHARACTERS_ID, i_CharIDs), new RoomProp(COLOR_ID, i_ColorIDs));
    }

    /// <summary>
    /// Master only. Clears the ready flags, colour locks and CPU slots but keeps the chosen
    /// characters and colours, for going back from team selection to character selection.
    /// </summary>
    private void SoftReset()
    {
        if (IsMaster)
        {
            byte[] resetIDs = new byte[8];
            for (int i = 0; i < resetIDs.Length; i++)
            {
                resetIDs[i] = byte.MaxValue;
            }

            bool[] readyState = new bool[8];

            SetRoomPropertyBatch(new RoomProp(READY_PLAYERS, readyState),
                new RoomProp(LOCKED_COLORS, resetIDs),
                new RoomProp(CPU_PLAYER_IDS, resetIDs),
                new RoomProp(CPU_CHARACTER_IDS, resetIDs),
                new RoomProp(CPU_COLOR_IDS, resetIDs));
        }
    }

    /// <summary>
    /// The master puts the room back in the Tournament state and clears ready flags, confirmation,
    /// locks and CPUs. Every client then unloads the roster and in-game players.
    /// </summary>
    private void ResetAll()
    {
        if (IsMaster)
        {
            byte[] resetIDs = new byte[8];
            for (int i = 0; i < resetIDs.Length; i++)
            {
                resetIDs[i] = byte.MaxValue;
            }

            // When returning from a match, characters and colours are kept so that players come
            // back with their previous picks; otherwise they are cleared too.
            if (m_IsReturning)
            {
                SetRoomPropertyBatch(new RoomProp(STATE_KEY, (byte)State.Tournament),
                    new RoomProp(READY_PLAYERS, new bool[8]),
                    new RoomProp(CONFIRMATION, false),
                    new RoomProp(LOCKED_COLORS, resetIDs),
                    new RoomProp(CPU_PLAYER_IDS, resetIDs),
                    new RoomProp(CPU_CHARACTER_IDS, resetIDs),
                    new RoomProp(CPU_COLOR_IDS, resetIDs));
            }
            else
            {
                SetRoomPropertyBatch(new RoomProp(STATE_KEY, (byte)State.Tournament),
                    new RoomProp(READY_PLAYERS, new bool[8]),
                    new RoomProp(CHARACTERS_ID, resetIDs),
                    new RoomProp(COLOR_ID, resetIDs),
                    new RoomProp(CONFIRMATION, false),
                    new RoomProp(LOCKED_COLORS, resetIDs),
                    new RoomProp(CPU_PLAYER_IDS, resetIDs),
                    new RoomProp(CPU_CHARACTER_IDS, resetIDs),
                    new RoomProp(CPU_COLOR_IDS, resetIDs));
            }
        }

        CharacterSelector.UnloadRoster();
        PlayerManager.ResetInGamePlayers();
    }

    /// <summary>
    /// Fills the empty tournament slots with CPUs. Their number is the participant count minus the
    /// human players: 6 participants and 4 humans give 2 CPUs, placed at indices 0 and 1 of the CPU
    /// arrays.
    /// </summary>
    private void CreateRoomCPUs()
    {
        int cpuCount = RoomParticipants - TotalPlayers;
        byte[] cpuIDs = (byte[])GetRoomProperty<byte[]>(CPU_PLAYER_IDS).Clone();
        byte[] cpuChars = (byte[])GetRoomProperty<byte[]>(CPU_CHARACTER_IDS).Clone();
        byte[] cpuCols = (byte[])GetRoomProperty<byte[]>(CPU_COLOR_IDS).Clone();

        // Release the previous CPUs
        for (int i = 0; i < cpuIDs.Length; i++)
        {
            // Returns each previous CPU's player index, colour and character to CharacterSelector
            // before new ones are drawn, so earlier CPUs do not keep slots taken.
            if (cpuIDs[i] != byte.MaxValue)
            {
                CharacterSelector.ResetIndexAt(cpuIDs[i], cpuCols[i], cpuChars[i]);
                cpuIDs[i] = byte.MaxValue;
                cpuChars[i] = byte.MaxValue;
                cpuCols[i] = byte.MaxValue;
            }
        }

        Player[] players = PhotonNetwork.PlayerList;
        for (int i = 0; i < players.Length; i++)
        {
            // Reserves every human player ID first, so GetRandomAvailableIndex below cannot hand a
            // human's slot to a CPU.
            foreach (byte id in GetPlayerProperty<byte[]>(PLAYER_ID_KEY, players[i]))
            {
                CharacterSelector.ForcePlayerIndex(id, default(SpawnData), true);
            }
        }

        byte[] roomColors = RoomColorIDs;
        // Marks each of the 8 colours as taken when any slot in COLOR_ID holds it. This runs
        // before the random draws so that GetRandomData works from the updated availability.
        for (int color = 0; color < 8; color++)
        {
            bool isTaken = false;
            for (int j = 0; j < roomColors.Length; j++)
            {
                if (roomColors[j] == color)
                {
                    isTaken = true;
                    break;
                }
            }

            CharacterSelector.SetColorAt(color, isTaken, false);
        }

        // Each CPU gets a free player index and a random character and colour scheme from
        // CharacterSelector. All three arrays go out in one batch.
        for (int i = 0; i < cpuCount; i++)
        {
            cpuIDs[i] = (byte)CharacterSelector.GetRandomAvailableIndex(true);
            SpawnData data = CharacterSelector.GetRandomData();
            cpuChars[i] = (byte)CharacterSelector.GetDataIndex(data);
            cpuCols[i] = (byte)data.m_ColorScheme;
        }

        SetRoomPropertyBatch(new RoomProp(CPU_PLAYER_IDS, cpuIDs), new RoomProp(CPU_CHARACTER_IDS, cpuChars), new RoomProp(CPU_COLOR_IDS, cpuCols));
    }

    #region STATE_MACHINE_STUFF
    /// <summary>
    /// Shared by static members such as IsInGameplay. Only Lobby and RoomSelection have update
    /// callbacks; the other states act on entry, and WaitingOthers and Gameplay have no callbacks
    /// at all.
    /// </summary>
    private static StateMachine m_SM;
    /// <summary>
    /// Values are stored as bytes in STATE_KEY, so late joiners can read which stage the room is
    /// in; the order of the members therefore matters.
    /// </summary>
    private enum State
    {
        Idle = 0,
        LocalPlayers,
        Lobby,
        RoomSelection,
        Tournament,
        CharacterSelection,
        TeamSelection,
        WaitingOthers,
        Gameplay
    }

    CharacterSelectionWindow m_CSW = null;

    /// <summary>
    /// Countdown for the 0.2 second colour reconciliation in Update.
    /// </summary>
    float m_UpdateWindowTimer = 0.0f;

    /// <summary>
    /// Registers every state with its callbacks and starts in Idle. StartFlow moves the flow to
    /// LocalPlayers.
    /// </summary>
    private void InitSM()
    {
        m_SM = new StateMachine();

        m_SM.AddState((int)State.Idle);

        m_SM.AddState((int)State.LocalPlayers);
        m_SM.OnEnter((int)State.LocalPlayers, OnLocalPlayersEnter);
        m_SM.OnExit((int)State.LocalPlayers, OnLocalPlayersExit);

        m_SM.AddState((int)State.Lobby);
        m_SM.OnEnter((int)State.Lobby, OnLobbyEnter);
        m_SM.OnUpdate((int)State.Lobby, OnLobbyUpdate, false);
        m_SM.OnExit((int)State.Lobby, OnLobbyExit);

        m_SM.AddState((int)State.RoomSelection);
        m_SM.OnEnter((int)State.RoomSelection, OnRoomSelectionEnter);
        m_SM.OnUpdate((int)State.RoomSelection, OnRoomSelectionUpdate, false);

        m_SM.AddState((int)State.Tournament);
        m_SM.OnEnter((int)State.Tournament, OnTournamentEnter);

        m_SM.AddState((int)State.CharacterSelection);
        m_SM.OnEnter((int)State.CharacterSelection, OnCharacterSelectionEnter);

        m_SM.AddState((int)State.TeamSelection);
        m_SM.OnEnter((int)State.TeamSelection, OnTeamSelectionEnter);

        m_SM.AddState((int)State.WaitingOthers);

        m_SM.AddState((int)State.Gameplay);

        m_SM.Init((int)State.Idle);
    }

    private void ChangeState(State i_State)
    {
        m_SM.ChangeState((int)i_State);
    }

    /// <summary>
    /// First stage of the online flow. It drops any existing connection, which arrives in
    /// OnDisconnected with the client-logic cause while still in LocalPlayers, so the character
    /// selection window stays open. It then opens the local join screen for the main controller.
    /// </summary>
    void OnLocalPlayersEnter()
    {
        if (PhotonNetwork.IsConnected)
        {
            PhotonNetwork.Disconnect();
        }

        m_IsConnecting = false;

        m_ControllerIconsData = UIData.Load<UISpriteControllerData>(UIID.LocalControllerIcons);
        Singleton<WindowManager>.Instance.AddWindow(WindowID.CharacterSelectionWindow, -1, true);
        CharacterSelectionWindow window = (CharacterSelectionWindow)Singleton<WindowManager>.Instance.GetWindow(WindowID.CharacterSelectionWindow);
        window.SetAsOnlineLocal(GameManager.MainControllerID);
    }

    void OnLocalPlayersExit()
    {
        UIData.Unload(m_ControllerIconsData);
    }

    /// <summary>
    /// Only the main controller may start connecting; presses from other controllers are ignored.
    /// </summary>
    public void OnOnlineLocalStartPressed(int i_ControllerID)
    {
        if (GameManager.MainControllerID == i_ControllerID)
        {
            ConnectToLobby();
        }
    }

    /// <summary>
    /// Gives a new controller the lowest free player ID. It returns -1 if that controller already
    /// has an entry or all 8 IDs are used. The online ID starts at -1 and the team at
    /// byte.MaxValue.
    /// </summary>
    public static int AddLocalPlayerInfo(int i_ControllerID)
    {
        if (!m_Infos.Any((info) => { return info.m_ControllerID == i_ControllerID; }))
        {
            int newID = GetNextAvailableInfoIndex();
            if(newID != -1)
            {
                m_Infos.Add(new LocalPlayerInfo(newID, i_ControllerID, -1, byte.MaxValue));
                return newID;
            }
        }

        return -1;
    }

    /// <summary>
    /// Removes the first match found from the end. Player IDs are unique, so at most one entry
    /// exists.
    /// </summary>
    public static void RemoveLocalPlayerInfo(int i_PlayerID)
    {
        for (int i = m_Infos.Count - 1; i >= 0; i--)
        {
            if(m_Infos[i].m_PlayerID == i_PlayerID)
            {
                m_Infos.RemoveAt(i);
                return;
            }
        }
    }

    public static void RemoveLocalPlayerInfoByControllerID(int i_ControllerID)
    {
        for (int i = m_Infos.Count - 1; i >= 0; i--)
        {
            if (m_Infos[i].m_ControllerID == i_ControllerID)
            {
                m_Infos.RemoveAt(i);
                return;
            }
        }
    }

    /// <summary>
    /// Returns the lowest player ID not in use: IDs [0,1,3] give 2, IDs [0,1,2] give 3, and an
    /// empty list gives 0.
    /// </summary>
    static int GetNextAvailableInfoIndex()
    {
        if (m_Infos.Count == 0)
        {
            return 0;
        }

        if (m_Infos.Count == 8)
        {
            return -1;
        }

        // The list is reordered by player ID as a side effect, so later code sees m_Infos in ID
        // order.
        m_Infos = m_Infos.OrderBy((info) => { return info.m_PlayerID; }).ToList();

        int id = 0;
        for(int i = 0; i < m_Infos.Count; i++)
        {
            if(m_Infos[i].m_PlayerID != id)
            {
                break;
            }
            id++;
        }
        return id;
    }

    public static void ResetLocalPlayerInfos()
    {
        m_Infos.Clear();
    }

    /// <summary>
    /// Leaves any room, resets the join and password state, and shows the room browser. The
    /// random-join search begins at the local player count, since a room must have at least that
    /// many free slots.
    /// </summary>
    void OnLobbyEnter()
    {
        if (PhotonNetwork.InRoom)
        {
            PhotonNetwork.LeaveRoom();
        }

        m_PlayersCountTest = m_Infos.Count;
        m_RoomPassword = "";
        m_RoomNameToJoin = "";
        m_CreatingPrivateRoom = false;
        m_IsConnecting = false;

        Singleton<WindowManager>.Instance.RemoveAllExcept(WindowID.MessagePopup);
        Singleton<WindowManager>.Instance.AddWindow(WindowID.OnlineJoinWindow, -1, true);
        OnlineJoinWindow window = (OnlineJoinWindow)Singleton<WindowManager>.Instance.GetWindow(WindowID.OnlineJoinWindow);
        window.Setup(GameManager.MainControllerID);

        m_IsJoiningRoom = false;
    }

    /// <summary>
    /// Forces the main menu scene while in the lobby, for instance after a disconnect from a
    /// gameplay scene.
    /// </summary>
    void OnLobbyUpdate()
    {
        if(SceneManager.GetActiveScene().name != SceneID.MainMenu.ToString())
        {
            SceneManager.LoadScene(SceneID.MainMenu.ToString());
        }
    }

    void OnLobbyExit()
    {

    }

    public void OnLobbyBackButton(int i_ControllerID)
    {
        ChangeState(State.LocalPlayers);
    }

    void OnRoomSelectionEnter()
    {
    }

    void OnRoomSelectionUpdate()
    {

    }

    /// <summary>
    /// Entered after joining a room or coming back to it. Every client clears its roster, in-game
    /// players and tournament data. The master also opens the room again and publishes the
    /// Tournament state with no colour locks.
    /// </summary>
    void OnTournamentEnter()
    {
        if (PhotonNetwork.IsMasterClient)
        {
            // OpRemoveCompleteCache drops all cached room events, so buffered RPCs from an earlier
            // match are not replayed to clients that join later.
            PhotonNetwork.OpRemoveCompleteCache();
        }

        CharacterSelector.UnloadRoster();

        PlayerManager.ResetInGamePlayers();

        TournamentManager.ResetAll();

        byte[] lockedColors = new byte[8];

        for (int i = 0; i < lockedColors.Length; i++)
        {
            lockedColors[i] = byte.MaxValue;
        }

        if (PhotonNetwork.IsMasterClient)
        {
            LockRoom(false);
            SetRoomPropertyBatch(new RoomProp(STATE_KEY, (byte)OnlineManager.State.Tournament), new RoomProp(LOCKED_COLORS, lockedColors));
        }

        m_IsRematch = false;
        m_IsGoingToLobby = false;
        Singleton<WindowManager>.Instance.AddWindow(WindowID.TournamentOnlineWindow, -1, true);
        

        // The page is set before the window's Setup runs, so clients open on the page the master
        // last published.
        TournamentOnlineWindow.SetPage(GetRoomProperty<byte>(TOURNAMENT_PAGE));

        TournamentOnlineWindow window = (TournamentOnlineWindow)Singleton<WindowManager>.Instance.GetWindow(WindowID.TournamentOnlineWindow);
        // Only the creator of a private room passes the password to the window; joiners and public
        // rooms pass an empty string.
        string password = m_CreatingPrivateRoom ? m_RoomPassword : "";
        window.Setup(GameManager.MainControllerID, GetRoomProperty<byte>(OnlineManager.GAME_MODE_KEY), password);
    }

    public void OnTournamentBackButton(int i_ControllerID)
    {
        ChangeState(State.Lobby);
    }

    public void OnTournamentStartButton(int i_ControllerID)
    {
        ChangeState(State.CharacterSelection);
    }

    public void OnGoToTournamentCutscene()
    {
        if(PhotonNetwork.IsMasterClient)
        {
            Transition.FadeIn(false, LoadCutscene, null);
        }
        else
        {
            Singleton<WindowManager>.Instance.RemoveAllExcept(WindowID.TransitionWindow);
            Transition.FadeIn(false, null, null);
        }
        
    }
    private void LoadCutscene()
    {
        PhotonNetwork.LoadLevel(SceneID.TournamentWinCutscene.ToString());
    }

    /// <summary>
    /// Clears every flag from a previous round, applies the room's game mode and opens the online
    /// character selection window. It fills the window from clones of the room's character and
    /// colour arrays, then assigns joins per client.
    /// </summary>
    void OnCharacterSelectionEnter()
    {
        m_MasterSwitched = false;
        m_ReturnToCS = false;
        m_IsGoingToLobby = false;
        m_IsWaiting = false;
        m_StartGame = false;
        m_IsRematch = false;
        m_IsReturning = false;

        Singleton<GameModeManager>.Instance.SetGameMode((int)GetRoomProperty<byte>(GAME_MODE_KEY));

        Singleton<WindowManager>.Instance.AddWindow(WindowID.CharacterSelectionWindow, -1, true);
        CharacterSelectionWindow window = (CharacterSelectionWindow)Singleton<WindowManager>.Instance.GetWindow(WindowID.CharacterSelectionWindow);
        window.SetAsOnline(GameManager.MainControllerID);
       
        CharacterSelector.LoadRoster();

        byte[] chars = (byte[])GetRoomProperty<byte[]>(CHARACTERS_ID).Clone();
        byte[] cols = (byte[])GetRoomProperty<byte[]>(COLOR_ID).Clone();

        window.UpdateAll(chars, cols, true);
        UpdatePlayerJoins();
    }

    /// <summary>
    /// A non-intentional back returns to the tournament screen; an intentional one goes to the
    /// lobby, whose enter step leaves the room.
    /// </summary>
    public void OnCharacterSelectionBackButton(int i_ControllerID, bool i_IsIntentionallyLeaving)
    {
        // Ignore if I'm not the host and the host has signaled to start
        if (!OnlineManager.IsMaster && m_StartGame)
        {
            return;
        }

        if (!i_IsIntentionallyLeaving)
        {
            ChangeState(OnlineManager.State.Tournament);
        }
        else
        {
            ChangeState(State.Lobby);
        }
        
    }

    /// <summary>
    /// If a close was flagged as going to the lobby, the flow returns to Tournament; otherwise only
    /// the master starts the tournament.
    /// </summary>
    public void OnCharacterSelectionFadeDone()
    {
        if(m_IsGoingToLobby)
        {
            ChangeState(State.Tournament);
        }
        else
        {
            if (IsMaster)
            {
                TournamentManager.StartTournament();
            }
        }
        
    }

    /// <summary>
    /// CPUs are created first so their slots are fixed before a team mode moves everyone, this
    /// client included, to team selection.
    /// </summary>
    public void OnCharacterSelectionStart()
    {
        CreateRoomCPUs();

        if(Singleton<GameModeManager>.Instance.IsTeamMode)
        {
            CloseCSRPC(true, true);
        }
    }

    public static void SelectNextCharacter(int i_PlayerID, SpawnData i_CurrentData, bool i_GetNext)
    {
        CharacterSelectionWindow window = Singleton<WindowManager>.Instance.GetWindow<CharacterSelectionWindow>(WindowID.CharacterSelectionWindow);
        
        if (window != null)
        {
            PlayerJoin_Online playerJoin = window.GetPlayerJoinOnline(i_PlayerID);
            if (playerJoin != null)
            {
                playerJoin.SelectNextCharacter(i_CurrentData, i_GetNext);
            }
        }
    }

    /// <summary>
    /// Any client can write the shared character array. It edits a clone and sends the whole array
    /// back.
    /// </summary>
    public static void OnChangeCharacter(int i_PlayerID, int i_CharacterID)
    {
        byte[] chars = (byte[])GetRoomProperty<byte[]>(CHARACTERS_ID).Clone();
        chars[i_PlayerID] = (byte)i_CharacterID;
        SetRoomProperty(CHARACTERS_ID, chars);
    }

    public static void SelectNextColorScheme(int i_PlayerID, int i_ColorScheme, bool i_GetNext)
    {
        CharacterSelectionWindow window = Singleton<WindowManager>.Instance.GetWindow<CharacterSelectionWindow>(WindowID.CharacterSelectionWindow);
        if(window != null)
        {
            PlayerJoin_Online playerJoin = window.GetPlayerJoinOnline(i_PlayerID);
            if (playerJoin != null)
            {
                playerJoin.SelectNextColorScheme(i_ColorScheme, i_GetNext);
            }
        }
        
    }

    /// <summary>
    /// Taking a lock goes through the master, which settles clashes between players. Releasing one
    /// clears the slot in LOCKED_COLORS directly from this client.
    /// </summary>
    public static void ProcessColorLock(int i_PlayerID, int i_ColorID, bool i_Lock)
    {

        if(i_Lock)
        {
            m_PhotonView.RPC(COLOR_PROCESS, RpcTarget.MasterClient, i_PlayerID, i_ColorID);
        }
        else
        {
            byte[] lockedColors = (byte[])GetRoomProperty<byte[]>(LOCKED_COLORS).Clone();

            lockedColors[i_PlayerID] = byte.MaxValue;
            SetRoomProperty(LOCKED_COLORS, lockedColors);
        }

    }

    /// <summary>
    /// Runs on the master. It asks the window for the requested colour or the next free one not in
    /// LOCKED_COLORS. If one is free, it locks it for the player and passes that player, plus every
    /// player recorded as customizing, to the window before publishing the new locks. When no
    /// colour is free, nothing changes.
    /// </summary>
    [PunRPC]
    void MasterColorProcess(int i_PlayerID, int i_ColorID)
    {
        CharacterSelectionWindow window = Singleton<WindowManager>.Instance.GetWindow<CharacterSelectionWindow>(WindowID.CharacterSelectionWindow);

        byte[] lockedColors = (byte[])GetRoomProperty<byte[]>(LOCKED_COLORS).Clone();
        bool available = false;
        i_ColorID = window.GetNextAvailableColor(out available, i_ColorID, true, lockedColors);
        if(available)
        {
            lockedColors[i_PlayerID] = (byte)i_ColorID;

            // The requesting player goes first, and Contains stops a customizing player from being
            // listed twice.
            List<int> toConfirm = new List<int>();
            toConfirm.Add(i_PlayerID);
            for (int i = 0; i < m_ColorProcessInfos.Count; i++)
            {
                if(m_ColorProcessInfos[i].m_IsCustomizing && !toConfirm.Contains(m_ColorProcessInfos[i].m_PlayerID))
                {
                    toConfirm.Add(m_ColorProcessInfos[i].m_PlayerID);
                }
            }
            window.OnlineProcessColorLock(toConfirm, lockedColors);
            SetRoomProperty(LOCKED_COLORS, lockedColors);
        }
    }

    /// <summary>
    /// Records or replaces the customizing state for this player, then locks or unlocks its current
    /// colour. Nothing happens if the window has no join for that ID.
    /// </summary>
    public static void OnPlayerCustomization(int i_PlayerID, bool i_IsCustomizing)
    {
        PlayerJoin_Online player = Singleton<WindowManager>.Instance.GetWindow<CharacterSelectionWindow>(WindowID.CharacterSelectionWindow).GetPlayerJoinOnline(i_PlayerID);
        if(player != null)
        {
            int index = -1;
            for (int i = 0; i < m_ColorProcessInfos.Count; i++)
            {
                if (m_ColorProcessInfos[i].m_PlayerID == i_PlayerID)
                {
                    index = i;
                    break;
                }
            }

            // ColorProcessInfo is a struct stored in a List, so an existing entry is replaced as a
            // whole rather than edited through the indexer.
            if(index == -1)
            {
                m_ColorProcessInfos.Add(new ColorProcessInfo(i_PlayerID, i_IsCustomizing));
            }
            else
            {
                m_ColorProcessInfos[index] = new ColorProcessInfo(i_PlayerID, i_IsCustomizing);
            }

            ProcessColorLock(i_PlayerID, player.ColorScheme, i_IsCustomizing);
        }
    }

    /// <summary>
    /// Assumes the character selection window and the player's join both exist; the colour scheme
    /// argument is not used here.
    /// </summary>
    public static void OnPlayerReady(int i_PlayerID, int i_ColorScheme, bool i_Ready)
    {
        Singleton<WindowManager>.Instance.GetWindow<CharacterSelectionWindow>(WindowID.CharacterSelectionWindow).GetPlayerJoinOnline(i_PlayerID).SetReady(i_Ready);
    }

    public static void SelectSet(int i_PlayerID, int i_SetID)
    {
        Singleton<WindowManager>.Instance.GetWindow<CharacterSelectionWindow>(WindowID.CharacterSelectionWindow).GetPlayerJoinOnline(i_PlayerID).SelectSet(i_SetID);
    }

    public static void SelectAlternateColor(int i_PlayerID, int i_AlternateColorID)
    {
        Singleton<WindowManager>.Instance.GetWindow<CharacterSelectionWindow>(WindowID.CharacterSelectionWindow).GetPlayerJoinOnline(i_PlayerID).SelectAlternateColor(i_AlternateColorID);
    }

    void OnTeamSelectionEnter()
    {
        Singleton<PlayerManager>.Instance.CreateOnlinePlayerInfos();

        Singleton<WindowManager>.Instance.AddWindow(WindowID.TeamSelectionWindow, -1, true);
        TeamSelectionWindow window = (TeamSelectionWindow)Singleton<WindowManager>.Instance.GetWindow(WindowID.TeamSelectionWindow);
        window.Setup(GameManager.MainControllerID);      
    }

    public void OnTeamSelectionBackButton(int i_ControllerID)
    {
        if(m_IsGoingToLobby)
        {
            ChangeState(State.Tournament);
        }
        else
        {
            if(IsMaster)
            {
                SoftReset();
            }
            ChangeState(State.CharacterSelection);
        }
        
    }

    #endregion

    #region CONNECTION_METHODS
    /// <summary>
    /// Reacts only while a connect is in progress, so a connection made for other reasons does not
    /// join the lobby. Joining ends in OnJoinedLobby, which enters the Lobby state.
    /// </summary>
    public override void OnConnectedToMaster()
    {
        
        if (m_IsConnecting)
        {
            m_IsDisconnecting = false;

            Debug.Log("PUN Basics Tutorial/Launcher: OnConnectedToMaster() was called by PUN");
            PhotonNetwork.JoinLobby(TypedLobby.Default); // Join the lobby
        }
    }

    /// <summary>
    /// Handles both deliberate and unexpected disconnects. Errors get a popup with the cause code,
    /// running transitions and loads are stopped, and the flow then goes to the main menu or back
    /// to local player selection depending on the scene and state.
    /// </summary>
    public override void OnDisconnected(DisconnectCause i_Cause)
    {
        // A second disconnect report while one is already being handled is dropped, except in
        // LocalPlayers, where leaving a connection is a normal step.
        if (m_IsDisconnecting)
        {
            if(m_SM.CurrentState != (int)State.LocalPlayers)
            {
                Debug.LogError("OnlineManagerState => " + (State)m_SM.CurrentState);
                Debug.LogError("Trying to disconnect while alreay disconnecting!");
                return;
            }
        }

        m_IsDisconnecting = true;

        // DisconnectByClientLogic comes from this client's own Disconnect call, so only other
        // causes show an error. The text names lost connection during gameplay and a generic error
        // elsewhere.
        if(i_Cause != DisconnectCause.DisconnectByClientLogic)
        {
            Debug.LogError("Disconnected, cause: " + i_Cause);
            string errorLabel = (IsInGameplay ? LocalizationManager.GetString(LocID.Online_ConnectionLost) : LocalizationManager.GetString(LocID.Online_Error_Generic)) + "\n" + LocalizationManager.GetString(LocID.Online_Disconnected) + "\n\n";
            string causeLabel = LocalizationManager.GetString(LocID.Online_ErrorCode, ((int)i_Cause).ToString());

            MessageWindow.Show(GameManager.MainControllerID, errorLabel + " " + causeLabel, null);
        }

        if (Transition.IsInTransition)
        {
            Transition.Interrupt();
        }

        if (Singleton<LoadingManager>.Instance.IsLoadingGame)
        {
            Singleton<LoadingManager>.Instance.Interrupt();
        }

        // Back to menu right away when in gameplay
        if (SceneManager.GetActiveScene().name != SceneID.MainMenu.ToString())
        {
            // Outside the main menu scene the whole flow stops and the game returns to the menu at
            // once.
            StopFlow();
            Singleton<GameManager>.Instance.EndGameReturn(true, GameManager.GameState.MainMenu, true);
        }
        else
        {
            // Dont close the CSW if we are in the local mode, aka reset to local mode
            bool localSelection = m_SM.CurrentState == (int)State.LocalPlayers;

            if (localSelection)
            {
                Singleton<WindowManager>.Instance.RemoveAllExcept(WindowID.CharacterSelectionWindow, WindowID.MessagePopup);
            }
            else
            {
                Singleton<WindowManager>.Instance.RemoveAllExcept(WindowID.MessagePopup);
            }
            

            // A deliberate disconnect in the menu returns to local player selection. Any other
            // cause resets the machine to Idle and returns to the main menu.
            if (i_Cause == DisconnectCause.DisconnectByClientLogic)
            {
                if(!localSelection)
                {
                    ChangeState(State.LocalPlayers);
                }
            }
            else
            {
                ChangeState(State.Idle);
                Singleton<GameManager>.Instance.EndGameReturn(true, GameManager.GameState.MainMenu, true);
            }

        }

        base.OnDisconnected(i_Cause);
    }

    /// <summary>
    /// Either enters Lobby straight away on an existing connection or starts a new one. The fixed
    /// region and both version fields are set before ConnectUsingSettings, because they only take
    /// effect on a new connection.
    /// </summary>
    public void ConnectToLobby()
    {
        m_IsConnecting = true;
        if (PhotonNetwork.IsConnected)
        {           
            ChangeState(State.Lobby);
        }
        else
        {
            string regionCode = Singleton<GeneralOptionsManager>.Instance.CurrentRegion;
            PhotonNetwork.PhotonServerSettings.AppSettings.FixedRegion = regionCode;

            PhotonNetwork.GameVersion = m_GameVersion;
            PhotonNetwork.PhotonServerSettings.AppSettings.AppVersion = m_GameVersion;
            PhotonNetwork.ConnectUsingSettings();
        }
    }

    /// <summary>
    /// Opens the password popup in create mode; OnPasswordEntered then stores the password for
    /// CustomCreateRoom.
    /// </summary>
    public static void CreatePrivateRoom()
    {
        m_CreatingPrivateRoom = true;
        Singleton<WindowManager>.Instance.AddWindow(WindowID.PasswordPopup, -1, true);
        PasswordWindow window = (PasswordWindow)Singleton<WindowManager>.Instance.GetWindow(WindowID.PasswordPopup);
        window.Setup(GameManager.MainControllerID, m_CreatingPrivateRoom);
    }

    /// <summary>
    /// Returns null for a name that is not in the lobby listing or is flagged as removed.
    /// </summary>
    static RoomInfo GetRoomInfoByName(string i_RoomName)
    {
        for(int i = 0; i < m_RoomsList.Count; i++)
        {
            if(m_RoomsList[i].Name.Equals(i_RoomName) && !m_RoomsList[i].RemovedFromList)
            {
                return m_RoomsList[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Checks that the room is still listed and has room for all local players before joining. With
    /// 6 players in a room of 8 there are 2 places left, so 3 local players are refused. A
    /// non-empty password opens the prompt instead of joining.
    /// </summary>
    public static void JoinRoom(string i_RoomName, string i_Password = null)
    {
        m_IsJoiningRoom = true;
        m_RoomNameToJoin = i_RoomName;
        RoomInfo info = GetRoomInfoByName(i_RoomName);
        if(info == null)
        {
            MessageWindow.Show(GameManager.MainControllerID, LocalizationManager.GetString(LocID.Online_RoomJoinFailed), null);
            return;
        }


        // TOTAL_PLAYERS is written as an int in CustomCreateRoom and UpdateMaxPlayers and
        // published to the lobby, so it can be unboxed here as int.
        int totalP = (int)info.CustomProperties[TOTAL_PLAYERS];
        int available = 8 - totalP;
        if(m_Infos.Count > available)
        {
            MessageWindow.Show(GameManager.MainControllerID, LocalizationManager.GetString(LocID.Online_RoomJoinFailed), null);
            return;
        }

        // Is Public
        if (string.IsNullOrEmpty(i_Password))
        {
            if(!PhotonNetwork.JoinRoom(m_RoomNameToJoin))
            {
                MessageWindow.Show(GameManager.MainControllerID, LocalizationManager.GetString(LocID.Online_RoomJoinFailed), null);
            }
        }
        // Password room!
        else
        {
            // i_Password is the room's own password, stored here so OnPasswordEntered can compare
            // the player's entry with it.
            m_RoomPassword = i_Password;
            Singleton<WindowManager>.Instance.AddWindow(WindowID.PasswordPopup, -1, true);
            PasswordWindow window = (PasswordWindow)Singleton<WindowManager>.Instance.GetWindow(WindowID.PasswordPopup);
            window.Setup(GameManager.MainControllerID, false);
        }
    }

    /// <summary>
    /// In create mode, stores the new password and closes the room browser. In join mode, it
    /// compares the entry with the stored room password and repeats the listing and capacity
    /// checks, since OnRoomListUpdate may have changed the list while the prompt was open.
    /// </summary>
    public static void OnPasswordEntered(string i_Password)
    {
        if(m_CreatingPrivateRoom)
        {
            m_RoomPassword = i_Password;
            Singleton<WindowManager>.Instance.CloseWindow(WindowID.OnlineJoinWindow);
        }
        else
        {
            if (m_RoomPassword.Equals(i_Password))
            {
                RoomInfo info = GetRoomInfoByName(m_RoomNameToJoin);
                if (info == null)
                {
                    MessageWindow.Show(GameManager.MainControllerID, LocalizationManager.GetString(LocID.Online_RoomJoinFailed), null);
                    return;
                }

                int totalP = (int)info.CustomProperties[TOTAL_PLAYERS];
                int available = 8 - totalP;
                if (m_Infos.Count > available)
                {
                    MessageWindow.Show(GameManager.MainControllerID, LocalizationManager.GetString(LocID.Online_RoomJoinFailed), null);
                    return;
                }

                if (!PhotonNetwork.JoinRoom(m_RoomNameToJoin))
                {
                    MessageWindow.Show(GameManager.MainControllerID, LocalizationManager.GetString(LocID.Online_RoomJoinFailed), null);
                }
            }
            else
            {
                MessageWindow.Show(GameManager.MainControllerID, LocalizationManager.GetString(LocID.Online_IncorrectPassword), null);

                m_IsJoiningRoom = false;
            }
        }
        
    }

    /// <summary>
    /// Does nothing while disconnected. Random join looks for a public room whose published
    /// free-slot count equals m_PlayersCountTest; otherwise it creates a room, private if
    /// CreatePrivateRoom set the flag.
    /// </summary>
    public void Connect(bool i_JoinRandom = true)
    {
        if (PhotonNetwork.IsConnected)
        {
            // #Critical: The first we try to do is to join a potential existing room. If there is, good, else, we'll be called back with OnJoinRandomFailed()

            if (i_JoinRandom)
            {
                // Photon matches these filters only against properties listed in
                // CustomRoomPropertiesForLobby, which is why CustomCreateRoom publishes ROOM_TYPE
                // and MAX_PLAYERS there.
                Hashtable expectedCustomRoomProperties = new Hashtable() { { ROOM_TYPE, PUBLIC_ROOM}, { MAX_PLAYERS, (byte)m_PlayersCountTest} };
                PhotonNetwork.JoinRandomRoom(expectedCustomRoomProperties, (byte)8);
            }
            else
            {
                CustomCreateRoom(m_CreatingPrivateRoom);
            }
        }

    }
    /// <summary>
    /// Leaving the lobby and the room first, then disconnecting, sends the client through
    /// OnDisconnected with the client-logic cause.
    /// </summary>
    public void LeaveRoom()
    {
        PhotonNetwork.LeaveLobby();
        PhotonNetwork.LeaveRoom();
        PhotonNetwork.Disconnect();
    }

    /// <summary>
    /// Creates an 8-player room. It publishes the host name, room type, player total and free slots
    /// (8 minus the local player count) to the lobby, plus the password for private rooms.
    /// </summary>
    private void CustomCreateRoom(bool i_IsPrivate)
    {
        RoomOptions options = new RoomOptions();

        if(i_IsPrivate)
        {
            Hashtable expectedCustomRoomProp = new Hashtable() { { HOST_NAME_KEY, OnlineManager.Username }, { PASSWORD_KEY, m_RoomPassword }, { ROOM_TYPE, PRIVATE_ROOM }, { TOTAL_PLAYERS, TotalPlayers }, { MAX_PLAYERS, (byte)(8 - m_Infos.Count)} };
            options.CustomRoomProperties = expectedCustomRoomProp;
            options.MaxPlayers = 8;
            options.CustomRoomPropertiesForLobby = new string[] { HOST_NAME_KEY, PASSWORD_KEY, ROOM_TYPE, TOTAL_PLAYERS, MAX_PLAYERS };
        }
        else
        {
            Hashtable expectedCustomRoomProp = new Hashtable() { { HOST_NAME_KEY, OnlineManager.Username }, { ROOM_TYPE, PUBLIC_ROOM }, { TOTAL_PLAYERS, TotalPlayers }, { MAX_PLAYERS, (byte)(8 - m_Infos.Count)} };
            options.CustomRoomProperties = expectedCustomRoomProp;
            options.MaxPlayers = 8;
            options.CustomRoomPropertiesForLobby = new string[] { HOST_NAME_KEY, ROOM_TYPE, TOTAL_PLAYERS, MAX_PLAYERS };
        }

        // An empty name leaves the choice of room name to the Photon server.
        PhotonNetwork.CreateRoom("", options);
        
    }

    /// <summary>
    /// Clears the flow flags, then sets up by role. The master publishes the full set of room
    /// settings, resets selections, claims its slots and enters Tournament. A joining client claims
    /// its slots and follows the stage stored in the room.
    /// </summary>
    public override void OnJoinedRoom()
    {
        Singleton<WindowManager>.Instance.RemoveWindow(WindowID.OnlineJoinWindow);

        m_StartGame = false;
        m_IsRematch = false;
        m_IsReturning = false;
        m_IsGoingToLobby = false;
        m_IsWaiting = false;
        m_ReturnToCS = false;

        base.OnJoinedRoom();
        // Read before the master writes anything. The master ignores the stored value (0 is Idle),
        // while a client takes the stage the room is already in.
        State state = (State)(IsMaster ? 0 : (int)GetRoomProperty<byte>(STATE_KEY));

        // If I'm host, set the room params
        if (PhotonNetwork.IsMasterClient)
        {
            byte[] lockedColors = new byte[8];

            for(int i = 0; i < lockedColors.Length; i++)
            {
                lockedColors[i] = byte.MaxValue;

            }

            // CHARACTERS_ID and COLOR_ID start as arrays of byte.MaxValue, meaning no pick.
            // PARTICIPANTS_KEY is stored as the int 6, which every later read must unbox as int.
            SetRoomPropertyBatch(new RoomProp(STATE_KEY, (byte)OnlineManager.State.Tournament),
                new RoomProp(GAME_MODE_KEY, (byte)GameModeManager.CurrentGameMode),
                new RoomProp(GAME_RULES, (byte)SettingsManager.DisplayedGameType),
                new RoomProp(TIME_KEY, SettingsManager.GameTimeOption),
                new RoomProp(STOCK_KEY, (byte)SettingsManager.TargetStock),
                new RoomProp(TOURNAMENT_NB_OF_GAMES, (byte)TournamentManager.NbOfGames),
                new RoomProp(GAME_LENGTH_KEY, (byte)SettingsManager.GetGameLength),
                new RoomProp(PARTICIPANTS_KEY, 6),
                new RoomProp(PARTICIPANTS_DIFFICULTY_KEY, (byte)Singleton<DifficultyManager>.Instance.GetCurrentDifficulty()),
                new RoomProp(CHAOS_MODE_KEY, (byte)SettingsManager.GetChaosType),
                new RoomProp(POWERUPS_KEY, SettingsManager.PowerupsEnabled), 
                new RoomProp(CHARACTERS_ID, lockedColors),
                new RoomProp(COLOR_ID, lockedColors),
                new RoomProp(TOURNAMENT_PAGE, (byte)0),
                new RoomProp(HOST_NAME_KEY, OnlineManager.Username),
                new RoomProp(READY_PLAYERS, new bool[8]),
                new RoomProp(PASSWORD_KEY, m_CreatingPrivateRoom ? m_RoomPassword : ""));

            // ResetAll runs after the batch so that the state, ready, lock and CPU keys are
            // written again, and it also clears characters and colours unless a return is in
            // progress.
            ResetAll();

            // Setup player properties with default values here
            SetupPlayerProperties();

            ChangeState(State.Tournament);
       
        }

        // Client info setup
        if(!PhotonNetwork.IsMasterClient)
        {
            SetupPlayerProperties();

            // Only Tournament and CharacterSelection are followed. A client that joins during any
            // other stage claims its slots but does not change state here.
            switch (state)
            {
                case State.Tournament:
                    ChangeState(State.Tournament);
                    // Calling the update handler with the full room table applies every current
                    // setting once, the same way later changes are applied.
                    OnRoomPropertiesUpdate(PhotonNetwork.CurrentRoom.CustomProperties);
                    break;
                case State.CharacterSelection:
                    CharacterSelector.LoadRoster();
                    ChangeState(State.CharacterSelection);
                    break;
            }
        }

        m_IsJoiningRoom = false;
    }

    

    public override void OnPlayerEnteredRoom(Player i_NewPlayer)
    {
        base.OnPlayerEnteredRoom(i_NewPlayer);


    }

    /// <summary>
    /// Every client drops the leaver's in-game players and clears their character and colour slots.
    /// The master destroys their join objects, publishes the cleared arrays, updates counts,
    /// rechecks any loading barrier the leaver was holding up, and closes character selection if it
    /// is now alone.
    /// </summary>
    public override void OnPlayerLeftRoom(Player i_OtherPlayer)
    {
        byte[] playerIDs = GetPlayerProperty<byte[]>(PLAYER_ID_KEY, i_OtherPlayer);

        byte[] chars = (byte[])GetRoomProperty<byte[]>(CHARACTERS_ID).Clone();
        byte[] cols = (byte[])GetRoomProperty<byte[]>(COLOR_ID).Clone();

        CharacterSelectionWindow csw = (CharacterSelectionWindow)Singleton<WindowManager>.Instance.GetWindow(WindowID.CharacterSelectionWindow);


        // A leaver that never set PLAYER_ID_KEY gives null here. Indexes of byte.MaxValue fail the
        // length check and are skipped.
        for (int i = 0; i < playerIDs.Length; i++)
        {
            int index = playerIDs[i];

            if (index < chars.Length)
            {
                SwapPlayerToCPU(index);
                Debug.LogError("Resetting: " + index);

                chars[index] = byte.MaxValue;
                cols[index] = byte.MaxValue;

                if (csw != null)
                {
                    PlayerJoin_Online join = csw.GetPlayerJoinOnline(index);
                    if(join != null)
                    {
                        // Only the master destroys the join object; the others just refresh their
                        // list of joins.
                        if(IsMaster)
                        {
                            Spawner.Destroy(join.gameObject);
                        }
                        
                        csw.UpdatePlayerJoinsOnline();
                    }
                }
            }
        }

        if (!IsMaster)
        {
            base.OnPlayerLeftRoom(i_OtherPlayer);
            return;
        }

        if(csw != null)
        {
            csw.UpdateOnlineReadyPlayers();
        }

        // Removes the leaver's buffered RPCs so they are not replayed to later joiners.
        PhotonNetwork.RemoveRPCs(i_OtherPlayer);

        if (IsInTournamentSelection)
        {
            m_PhotonView.RPC(UPDATE_ALL, RpcTarget.All);
        }

        SetRoomPropertyBatch(new RoomProp(CHARACTERS_ID, chars), new RoomProp(COLOR_ID, cols));
        UpdateMaxPlayers();

        base.OnPlayerLeftRoom(i_OtherPlayer);

        // The leaver may have been the last client without its scene flag set, so the barriers are
        // checked again without waiting for a property change.
        if (m_StartLoading)
        {
            CheckEmpySceneLoaded();
            CheckGameplaySceneLoaded();
            CheckCutsceneLoaded();
        }

        // A master alone in character selection marks the switch for SetupRoom, clears the
        // confirmation popup and sends itself back toward the tournament through the lobby path.
        if(IsInCharacterSelection && (PhotonNetwork.PlayerList.Length) == 1)
        {
            m_MasterSwitched = true;
            SetRoomPropertyBatch(new RoomProp(CONFIRMATION, false));
            Singleton<WindowManager>.Instance.RemoveWindow(WindowID.SelectSidesConfirmationPopup);
            CloseCSRPC(true, false, true);
        }
    }

    /// <summary>
    /// IDs outside 0 to 7 are ignored; an existing in-game player for the ID drops out.
    /// </summary>
    static void SwapPlayerToCPU(int i_PlayerID)
    {
        if (i_PlayerID >= 0 && i_PlayerID < 8)
        {
            JALVIBEX.Player p = PlayerManager.GetPlayerByID(i_PlayerID);
            if(p != null)
            {
                p.InGameDropOut();
            }
        }
    }

    /// <summary>
    /// Only the client that became master acts. m_MasterSwitched tells SetupRoom to trim slots from
    /// the old host's layout.
    /// </summary>
    public override void OnMasterClientSwitched(Player i_NewMasterClient)
    {
        if (PhotonNetwork.IsMasterClient)
        {
            m_MasterSwitched = true;

            if (IsInTournamentSelection)
            {
                TournamentOnlineWindow window = (TournamentOnlineWindow)Singleton<WindowManager>.Instance.GetWindow(WindowID.TournamentOnlineWindow);
                if (window != null)
                {
                    window.SetFirstSelected();
                }

            }
            else if(IsInCharacterSelection || IsInTeamSelection)
            {
                SetRoomPropertyBatch(new RoomProp(CONFIRMATION, false));

                CharacterSelectionWindow csw = (CharacterSelectionWindow)Singleton<WindowManager>.Instance.GetWindow(WindowID.CharacterSelectionWindow);
                if (csw != null)
                {
                    csw.UpdatePlayerJoinsOnline();
                }
                

                // During character or team selection the new master closes both for everyone and
                // routes them back to the tournament screen through the lobby flag.
                CloseCSRPC(true, false, true);
            }
            else if (IsInGameplay)
            {
                UILegend legend = null;
                BaseWindow window = Singleton<WindowManager>.Instance.GetWindow(WindowID.EndGameStatsWindow);
                if(window != null)
                {
                    legend = window.GetComponentInChildren<UILegend>();
                }
                else
                {
                    window = Singleton<WindowManager>.Instance.GetWindow(WindowID.TournamentResultWindow);
                    if (window != null)
                    {
                        legend = window.GetComponentInChildren<UILegend>();
                    }
                }

                if (legend != null)
                {
                    legend.gameObject.SetActive(true);
                }
            }
        }

        base.OnMasterClientSwitched(i_NewMasterClient);
    }

    /// <summary>
    /// Widens the search one free slot at a time. With 2 local players it tries rooms with 2, then
    /// 3, and so on up to 7 free slots, then creates a public room.
    /// </summary>
    public override void OnJoinRandomFailed(short i_ReturnCode, string i_Message)
    {
        base.OnJoinRandomFailed(i_ReturnCode, i_Message);

        if(m_PlayersCountTest < 7)
        {
            m_PlayersCountTest++;
            Hashtable expectedCustomRoomProperties = new Hashtable() { { ROOM_TYPE, PUBLIC_ROOM }, { MAX_PLAYERS, (byte)m_PlayersCountTest } };
            PhotonNetwork.JoinRandomRoom(expectedCustomRoomProperties, (byte)8);
        }
        else
        {
            CustomCreateRoom(false);
        }

        m_IsJoiningRoom = false;
    }

    /// <summary>
    /// The return code is shown in the message only when it is non-zero.
    /// </summary>
    public override void OnJoinRoomFailed(short i_ReturnCode, string i_Message)
    {
        base.OnJoinRoomFailed(i_ReturnCode, i_Message);
        string errorLabel = LocalizationManager.GetString(LocID.Online_Error_Generic) + "\n";
        string causeLabel = i_ReturnCode == 0 ? "" : LocalizationManager.GetString(LocID.Online_ErrorCode, i_ReturnCode.ToString());

        MessageWindow.Show(GameManager.MainControllerID, errorLabel + " " + causeLabel, null);

        m_IsJoiningRoom = false;
    }

    public override void OnCreatedRoom()
    {
        base.OnCreatedRoom();
    }

    /// <summary>
    /// Treated as a connection exception, so OnDisconnected shows the error and returns to the main
    /// menu.
    /// </summary>
    public override void OnCreateRoomFailed(short i_ReturnCode, string i_Message)
    {
        base.OnCreateRoomFailed(i_ReturnCode, i_Message);
        OnDisconnected(DisconnectCause.ExceptionOnConnect);
    }
    #endregion

    #region CUSTOM_PROPERTIES

    /// <summary>
    /// Applies room property changes on every client. The tournament screen takes participants,
    /// page and, for non-masters, all game settings; the confirmation flag updates m_IsWaiting;
    /// character selection reacts to free-slot and colour-lock changes.
    /// </summary>
    public override void OnRoomPropertiesUpdate(Hashtable i_PropertiesThatChanged)
    {
        
        base.OnRoomPropertiesUpdate(i_PropertiesThatChanged);

        // Changes are applied only on the tournament screen; in other stages clients pick them up
        // when OnJoinedRoom replays the full table.
        if(IsInTournamentSelection)
        {
            bool dirtyUpdate = false;
            if (i_PropertiesThatChanged.ContainsKey(PARTICIPANTS_KEY))
            {
                dirtyUpdate = true;
                TournamentManager.ForceSetNbOfParticipants((int)i_PropertiesThatChanged[PARTICIPANTS_KEY]);
            }

            if (i_PropertiesThatChanged.ContainsKey(TOURNAMENT_PAGE))
            {
                TournamentOnlineWindow.SetPage((byte)i_PropertiesThatChanged[TOURNAMENT_PAGE]);
                TournamentOnlineWindow window = (TournamentOnlineWindow)Singleton<WindowManager>.Instance.GetWindow(WindowID.TournamentOnlineWindow);
                window.UpdatePage();
            }
            

            // The master already holds these settings locally, so only clients copy them. Each
            // value is unboxed as the exact type the master wrote.
            if (!IsMaster)
            {
                if (i_PropertiesThatChanged.ContainsKey(GAME_MODE_KEY))
                {
                    dirtyUpdate = true;
                    Singleton<GameModeManager>.Instance.SetGameMode((byte)i_PropertiesThatChanged[GAME_MODE_KEY]);
                }
                if (i_PropertiesThatChanged.ContainsKey(GAME_RULES))
                {
                    dirtyUpdate = true;
                    SettingsManager.SetGameRules((SettingsManager.GameRules)(byte)i_PropertiesThatChanged[GAME_RULES]);
                }
                if (i_PropertiesThatChanged.ContainsKey(TIME_KEY))
                {
                    dirtyUpdate = true;
                    SettingsManager.SetGameTime((float)i_PropertiesThatChanged[TIME_KEY]);
                }
                if (i_PropertiesThatChanged.ContainsKey(STOCK_KEY))
                {
                    dirtyUpdate = true;
                    SettingsManager.SetStockOrFirstTo((byte)i_PropertiesThatChanged[STOCK_KEY]);
                }
                if (i_PropertiesThatChanged.ContainsKey(TOURNAMENT_NB_OF_GAMES))
                {
                    dirtyUpdate = true;
                    TournamentManager.ForceNbOfGames((byte)i_PropertiesThatChanged[TOURNAMENT_NB_OF_GAMES]);
                }
                if (i_PropertiesThatChanged.ContainsKey(GAME_LENGTH_KEY))
                {
                    dirtyUpdate = true;
                    SettingsManager.SetGameLength((SettingsManager.GameLength)(byte)i_PropertiesThatChanged[GAME_LENGTH_KEY]);
                }
                if (i_PropertiesThatChanged.ContainsKey(PARTICIPANTS_DIFFICULTY_KEY))
                {
                    dirtyUpdate = true;
                    Singleton<DifficultyManager>.Instance.SetDifficulty((byte)i_PropertiesThatChanged[PARTICIPANTS_DIFFICULTY_KEY], false);
                }
                if (i_PropertiesThatChanged.ContainsKey(CHAOS_MODE_KEY))
                {
                    dirtyUpdate = true;
                    SettingsManager.SetChaosType((SettingsManager.ChaosType)(byte)i_PropertiesThatChanged[CHAOS_MODE_KEY]);
                }
                if (i_PropertiesThatChanged.ContainsKey(POWERUPS_KEY))
                {
                    dirtyUpdate = true;
                    SettingsManager.SetPowerups((bool)i_PropertiesThatChanged[POWERUPS_KEY]);
                }
            }


            if (dirtyUpdate)
            {
                TournamentOnlineWindow window = (TournamentOnlineWindow)Singleton<WindowManager>.Instance.GetWindow(WindowID.TournamentOnlineWindow);
                if(window != null)
                {
                    window.UpdateLabels();
                }
            }

        }
        

        if(i_PropertiesThatChanged.ContainsKey(CONFIRMATION))
        {
            m_IsWaiting = ((bool)i_PropertiesThatChanged[CONFIRMATION]);
        }

        if(IsInCharacterSelection)
        {
            // A change in free slots means a player joined or left, so the master tells every
            // client to rebuild the window.
            if (i_PropertiesThatChanged.ContainsKey(MAX_PLAYERS))
            {
                if (IsMaster)
                {
                    RemoteUpdateCSWindow();
                }
            }

            if (i_PropertiesThatChanged.ContainsKey(LOCKED_COLORS))
            {
                CharacterSelectionWindow window = Singleton<WindowManager>.Instance.GetWindow<CharacterSelectionWindow>(WindowID.CharacterSelectionWindow);
                if(window != null)
                {
                    byte[] lockedColors = RoomColorsLocked;
                    for (int i = 0; i < lockedColors.Length; i++)
                    {
                        PlayerJoin_Online player = window.GetPlayerJoinOnline(i);

                        if (player != null)
                        {
                            // A join that is neither customizing nor ready takes its locked
                            // colour, passing along whether a customizing record exists for it.
                            if (!player.IsCustomizing && !player.IsReady && lockedColors[i] != byte.MaxValue)
                            {
                                bool isCustomizingCP = false;
                                for(int j = 0; j < m_ColorProcessInfos.Count; j++)
                                {
                                    if(m_ColorProcessInfos[j].m_PlayerID == i && m_ColorProcessInfos[j].m_IsCustomizing)
                                    {
                                        isCustomizingCP = true;
                                        break;
                                    }
                                }

                                player.SendColorChangeToOwner(lockedColors[i], isCustomizingCP);
                            }
                            else if (player.IsCustomizing && lockedColors[i] == byte.MaxValue)
                            {
                                // A join still customizing after its lock was released leaves
                                // customization.
                                player.SetCustomization(false);
                            }
                        }
                    }
                }        
            }
        }


        
    }

    /// <summary>
    /// Requires a current room, since it writes through PhotonNetwork.CurrentRoom without a check.
    /// </summary>
    public static void SetRoomProperty(string i_Key, object i_Value)
    {
        m_TempHashTable.Clear();
        m_TempHashTable.Add(i_Key, i_Value);
        PhotonNetwork.CurrentRoom.SetCustomProperties(m_TempHashTable);
    }

    /// <summary>
    /// Sends all given keys in one SetCustomProperties call, so every client gets them in a single
    /// update.
    /// </summary>
    private static void SetRoomPropertyBatch(params RoomProp[] i_RoomProp)
    {
        m_TempHashTable.Clear();
        for(int i = 0; i < i_RoomProp.Length; i++)
        {
            m_TempHashTable.Add(i_RoomProp[i].m_Key, i_RoomProp[i].m_Value);
        }

        PhotonNetwork.CurrentRoom.SetCustomProperties(m_TempHashTable);
    }

    /// <summary>
    /// Returns default(T) outside a room, and also for a missing key when T is a value type,
    /// because unboxing null fails only for value types.
    /// </summary>
    public static T GetRoomProperty<T>(string i_Key)
    {
        // Is in a room
        if(PhotonNetwork.CurrentRoom == null)
        {
            return default(T);
        }
        return (T)PhotonNetwork.CurrentRoom.CustomProperties[i_Key];
    }

    /// <summary>
    /// Publishes free slots as 8 minus all local players. On the master it also raises the
    /// participant count to cover every human, rounded up to even: 7 humans against 6 participants
    /// gives 8.
    /// </summary>
    private static void UpdateMaxPlayers()
    {
        int total = TotalPlayers;
        
        if(PhotonNetwork.CurrentRoom != null)
        {
            SetRoomProperty(MAX_PLAYERS, (byte)(8 - total));
        }
        

        if(IsMaster)
        {
            int participants = TournamentManager.NbOfParticipants;
            // When the humans still fit, the count stays at TournamentManager's own value, which
            // may differ from the stored property.
            if(total > GetRoomProperty<int>(PARTICIPANTS_KEY))
            {
                participants = total;
                if (participants % 2 != 0)
                {
                    participants++;
                }
            }

            SetRoomProperty(PARTICIPANTS_KEY, participants);
            SetRoomProperty(TOTAL_PLAYERS, total);
        }        
    }

    /// <summary>
    /// Gives each client's join entries their player and controller IDs in PlayerList order. The
    /// master then tells everyone to rebuild from the room arrays.
    /// </summary>
    static void UpdatePlayerJoins()
    {
        CharacterSelectionWindow csw = Singleton<WindowManager>.Instance.GetWindow<CharacterSelectionWindow>(WindowID.CharacterSelectionWindow);
        if (csw != null)
        {
            Player[] infos = PhotonNetwork.PlayerList;
            for (int i = 0; i < infos.Length; i++)
            {
                byte[] playerIDS = GetPlayerProperty<byte[]>(PLAYER_ID_KEY, infos[i]);
                byte[] controllerIDs = GetPlayerProperty<byte[]>(CONTROLLER_ID_KEY, infos[i]);

                csw.SetPlayerJoinsOnline(infos[i].ActorNumber, playerIDS, controllerIDs);
            }

            if (IsMaster)
            {
                RemoteUpdateCSWindow();
            }
        }
    }

    /// <summary>
    /// Every client refreshes joins when any player's IDs change. The master also runs the loading
    /// and countdown barriers, and the current screen refreshes names or teams.
    /// </summary>
    public override void OnPlayerPropertiesUpdate(Player i_Target, Hashtable i_ChangedProps)
    {
        base.OnPlayerPropertiesUpdate(i_Target, i_ChangedProps);

        // Only the master updates counts and repairs duplicate IDs, so a single client writes the
        // result.
        if (i_ChangedProps.ContainsKey(PLAYER_ID_KEY))
        {
            UpdatePlayerJoins();
        }

        if(IsMaster)
        {
            // Handle IDs.
            if (i_ChangedProps.ContainsKey(PLAYER_ID_KEY))
            {
                UpdateMaxPlayers();

                if(IsInTournamentSelection)
                {
                    ProcessDuplicatePlayerIDs();
                }
            }

            // Only true values trigger a check. The barriers themselves reset the flags to false,
            // and that reset also arrives here, so ignoring false avoids running a check for it.
            if (i_ChangedProps.ContainsKey(EMPTY_SCENE_LOADED))
            {
                if ((bool)i_ChangedProps[EMPTY_SCENE_LOADED])
                {
                    CheckEmpySceneLoaded();
                }
            }

            if (i_ChangedProps.ContainsKey(GAMEPLAY_SCENE_LOADED))
            {
                if ((bool)i_ChangedProps[GAMEPLAY_SCENE_LOADED])
                {
                    CheckGameplaySceneLoaded();
                }
            }

            if (i_ChangedProps.ContainsKey(CUTSCENE_LOADED))
            {
                if ((bool)i_ChangedProps[CUTSCENE_LOADED])
                {
                    CheckCutsceneLoaded();
                }
            }

            // Countdown check
            if (i_ChangedProps.ContainsKey(READY_COUNTDOWN) && !m_StartLoading)
            {
                // Starts the countdown only when every client has reported ready and no load is in
                // progress. The flags are reset before the RPC so the next countdown needs fresh
                // reports.
                Player[] players = PhotonNetwork.PlayerList;
                bool canStart = true;
                for (int i = 0; i < players.Length; i++)
                {
                    if (!GetPlayerProperty<bool>(READY_COUNTDOWN, players[i]))
                    {
                        canStart = false;
                        break;
                    }
                }

                if (canStart)
                {
                    Hashtable properties = new Hashtable() { { READY_COUNTDOWN, false } };
                    for (int i = 0; i < players.Length; i++)
                    {
                        players[i].SetCustomProperties(properties);
                    }

                    SendToCountdown();
                }
            }
        }

        if(IsInTournamentSelection)
        {
            if (i_ChangedProps.ContainsKey(NAME_ID))
            {
                TournamentOnlineWindow window = (TournamentOnlineWindow)Singleton<WindowManager>.Instance.GetWindow(WindowID.TournamentOnlineWindow);
                if (window != null)
                {
                    window.UpdateHostClient(true);
                }
            }
        }
        else if (IsInTeamSelection)
        {
            if (i_ChangedProps.ContainsKey(TEAM_ID_KEY))
            {
                TeamSelectionWindow window = (TeamSelectionWindow)Singleton<WindowManager>.Instance.GetWindow(WindowID.TeamSelectionWindow);
                if (window != null)
                {
                    window.OnlineUpdate();
                }
            }
        }
        
    }

    /// <summary>
    /// Detects a player ID held twice across clients. When found, it renumbers every client's IDs
    /// from 0 in PlayerList order, then gives empty slots below the new total a random character
    /// and colour and clears all slots above it.
    /// </summary>
    static void ProcessDuplicatePlayerIDs()
    {
        Player[] infos = PhotonNetwork.PlayerList;
        m_DuplicatePlayerIDs.Clear();
        bool dupleID = false;

        for (int i = 0; i < infos.Length; i++)
        {
            byte[] playerIDS = GetPlayerProperty<byte[]>(PLAYER_ID_KEY, infos[i]);
            if (playerIDS != null)
            {
                for (int j = 0; j < playerIDS.Length; j++)
                {
                    if (!m_DuplicatePlayerIDs.Contains(playerIDS[j]))
                    {
                        m_DuplicatePlayerIDs.Add(playerIDS[j]);
                    }
                    else
                    {
                        dupleID = true;
                        break;
                    }
                }
            }
        }

        if (dupleID)
        {
            Debug.LogError("Duplicates, process");

            // Redo all the player IDs, same spot, just new numbering
            byte next = 0;
            // Client A with [0,1] and client B with [1] become [0,1] and [2], so next ends at 3
            // and slots 3 to 7 are cleared.
            for (int i = 0; i < infos.Length; i++)
            {
                byte[] playerIDS = GetPlayerProperty<byte[]>(PLAYER_ID_KEY, infos[i]);
                for (int j = 0; j < playerIDS.Length; j++)
                {
                    playerIDS[j] = next;
                    next++;
                }

                Hashtable playerProps = new Hashtable() { { PLAYER_ID_KEY, playerIDS } };
                infos[i].SetCustomProperties(playerProps);
            }

            // Perform same thing for the char and colors
            byte[] chars = (byte[])GetRoomProperty<byte[]>(CHARACTERS_ID).Clone();
            byte[] cols = (byte[])GetRoomProperty<byte[]>(COLOR_ID).Clone();

            for (int i = 0; i < chars.Length; i++)
            {
                if (i < next)
                {
                    if (chars[i] == byte.MaxValue)
                    {
                        chars[i] = (byte)UnityEngine.Random.Range(0, CharacterSelector.CharactersCount);
                        cols[i] = (byte)UnityEngine.Random.Range(0, 8);
                    }
                }

                else
                {
                    chars[i] = byte.MaxValue;
                    cols[i] = byte.MaxValue;
                }
            }

            SetRoomPropertyBatch(new RoomProp(CHARACTERS_ID, chars), new RoomProp(COLOR_ID, cols));
        }
    }

    /// <summary>
    /// Barrier for the empty transition scene. Once every client reports it loaded during a game
    /// start, the master loads the mode's gameplay scene, which AutomaticallySyncScene carries to
    /// the clients.
    /// </summary>
    static void CheckEmpySceneLoaded()
    {
        Player[] players = PhotonNetwork.PlayerList;
        bool success = true;
        for (int i = 0; i < players.Length; i++)
        {
            if (!GetPlayerProperty<bool>(EMPTY_SCENE_LOADED, players[i]))
            {
                success = false;
                break;
            }
        }

        if (success)
        {
            // If we're starting the game, load the game scene
            if (m_StartLoading)
            {
                // Load the official game
                PhotonNetwork.LoadLevel(Singleton<GameModeManager>.Instance.SceneToLoad);
            }

            // Flags are reset even outside a start, so the next barrier starts from false.
            Hashtable properties = new Hashtable() { { EMPTY_SCENE_LOADED, false } };
            for (int i = 0; i < players.Length; i++)
            {
                players[i].SetCustomProperties(properties);
            }
        }
    }

    /// <summary>
    /// Barrier for the gameplay scene. During a start it announces the loaded game and spawns the
    /// scene syncer. During a return, where OnSceneLoaded reports the main menu under this flag, it
    /// tells everyone the return is done.
    /// </summary>
    static void CheckGameplaySceneLoaded()
    {
        Player[] players = PhotonNetwork.PlayerList;
        bool success = true;
        for (int i = 0; i < players.Length; i++)
        {
            if (!GetPlayerProperty<bool>(GAMEPLAY_SCENE_LOADED, players[i]))
            {
                success = false;
                break;
            }
        }

        if (success)
        {
            // If we have loaded the game scene, send the game loaded message
            if (m_StartLoading)
            {
                SendGameLoaded();

                Spawner.Spawn(ONLINE_SCENE_SYNCER, Vector3.zero, default(Quaternion));
            }
            else if(m_IsReturning)
            {
                m_PhotonView.RPC(RETURN_DONE, RpcTarget.All);
            }

            Hashtable properties = new Hashtable() { { GAMEPLAY_SCENE_LOADED, false } };
            for (int i = 0; i < players.Length; i++)
            {
                players[i].SetCustomProperties(properties);
            }
        }
    }

    /// <summary>
    /// Barrier for the tournament win cutscene; once every client has loaded it, all of them are
    /// told to fade in the winner overlay.
    /// </summary>
    static void CheckCutsceneLoaded()
    {
        Player[] players = PhotonNetwork.PlayerList;
        bool success = true;
        for (int i = 0; i < players.Length; i++)
        {
            if (!GetPlayerProperty<bool>(CUTSCENE_LOADED, players[i]))
            {
                success = false;
                break;
            }
        }

        if(success)
        {
            SendCutsceneLoaded();

            Hashtable properties = new Hashtable() { { CUTSCENE_LOADED, false } };
            for (int i = 0; i < players.Length; i++)
            {
                players[i].SetCustomProperties(properties);
            }
        }
    }

    /// <summary>
    /// Finds the client that owns the player ID and sets the team at that ID's position in its
    /// arrays. With IDs [4,5], ID 5 changes index 1. Any client may write another client's team.
    /// </summary>
    public static void SetPlayerTeam(int i_PlayerID, TeamID i_TeamID)
    {
        Player[] players = PhotonNetwork.PlayerList;

        for (int i = 0; i < players.Length; i++)
        {
            byte[] ids = GetPlayerProperty<byte[]>(PLAYER_ID_KEY, players[i]);

            for (int num = 0; num < ids.Length; num++)
            {
                if (ids[num] == i_PlayerID)
                {
                    byte[] teams = (byte[])GetPlayerProperty<byte[]>(TEAM_ID_KEY, players[i]).Clone();
                    
                    Hashtable playerProps = new Hashtable() { { TEAM_ID_KEY, null }};

                    teams[num] = (byte)i_TeamID;
                    playerProps[TEAM_ID_KEY] = teams;
                    players[i].SetCustomProperties(playerProps);

                    break;
                }
            }
        }
    }

    /// <summary>
    /// Claims a free player ID for each local player and publishes them with controller IDs, unset
    /// teams and the username. It then gives a random character and colour to any claimed slot that
    /// has none.
    /// </summary>
    private static void SetupPlayerProperties()
    {
        byte[] teamIDs = new byte[OnlineManager.m_Infos.Count];
        byte[] playerIDs = new byte[OnlineManager.m_Infos.Count];
        byte[] controllerIDs = new byte[OnlineManager.m_Infos.Count];
        for (int i = 0; i < teamIDs.Length; i++)
        {
            teamIDs[i] = byte.MaxValue;
            playerIDs[i] = byte.MaxValue;
        }

        // The partly filled array is passed in so each new ID avoids the ones just taken.
        // Excluding this client's own actor number keeps its old property from blocking its slots.
        for (int i = 0; i < playerIDs.Length; i++)
        {
            playerIDs[i] = (byte)OnlineManager.GetAvailablePlayerID(playerIDs, PhotonNetwork.LocalPlayer.ActorNumber);
            Debug.LogError("Assigned P" + playerIDs[i] +  " to OnlindeID: " + PhotonNetwork.LocalPlayer.ActorNumber);
            controllerIDs[i] = (byte)OnlineManager.m_Infos[i].m_ControllerID;
        }

        string username = "";

        username = SteamManager.UserName;

        Hashtable playerProps = new Hashtable() { { PLAYER_ID_KEY, playerIDs }, { CONTROLLER_ID_KEY, controllerIDs}, { TEAM_ID_KEY, teamIDs }, { NAME_ID, username } };
        PhotonNetwork.LocalPlayer.SetCustomProperties(playerProps);

        byte[] chars = (byte[])GetRoomProperty<byte[]>(CHARACTERS_ID).Clone();
        byte[] cols = (byte[])GetRoomProperty<byte[]>(COLOR_ID).Clone();

        // Random.Range with int arguments excludes the upper bound, so characters fall in 0 to
        // CharactersCount - 1 and colours in 0 to 7.
        for (int i = 0; i < playerIDs.Length; i++)
        {
            int index = playerIDs[i];
            if(chars[index] == byte.MaxValue)
            {
                chars[index] = (byte)UnityEngine.Random.Range(0, CharacterSelector.CharactersCount);
            }

            if(cols[index] == byte.MaxValue)
            {
                cols[index] = (byte)UnityEngine.Random.Range(0, 8);
            }
        }

        SetRoomPropertyBatch(new RoomProp(CHARACTERS_ID, chars), new RoomProp(COLOR_ID, cols));
    }

    static string GetRandomName()
    {
        string name = "";
        bool iterate = true;
        while(iterate)
        {
            byte random = (byte)UnityEngine.Random.Range(0, RANDOM_NAMES.Length);
            name = RANDOM_NAMES[random];

            iterate = false;
            Player[] infos = PhotonNetwork.PlayerList;
            for (int i = 0; i < infos.Length; i++)
            {
                string p_Name = GetPlayerProperty<string>(NAME_ID, infos[i]);
                if (!string.IsNullOrEmpty(p_Name) && p_Name.Equals(name))
                {
                    iterate = true;
                    break;
                }
            }
        }

        return name;
    }

    /// <summary>
    /// Replaces the player's ID array (the local player by default) with one of the same length
    /// filled with byte.MaxValue. The number of slots stays the same while every ID is released.
    /// </summary>
    private void ResetPlayerProperties(Player i_ForcedPlayer = null)
    {
        i_ForcedPlayer = i_ForcedPlayer == null ? PhotonNetwork.LocalPlayer : i_ForcedPlayer;
        byte[] ids = GetPlayerProperty<byte[]>(PLAYER_ID_KEY, i_ForcedPlayer);
        int count = ids == null ? 0 : ids.Length;
        Hashtable playerProps = new Hashtable() { { PLAYER_ID_KEY, null } };
        byte[] temp = new byte[count];
        for(int i = 0; i < temp.Length; i++)
        {
            temp[i] = byte.MaxValue;
        }
        playerProps[PLAYER_ID_KEY] = temp;
        i_ForcedPlayer.SetCustomProperties(playerProps);
    }

    /// <summary>
    /// Reads the local player by default. A missing key returns default(T), so an unset bool flag
    /// reads as false and an unset array as null.
    /// </summary>
    private static T GetPlayerProperty<T>(string i_Key, Player i_Player = null)
    {
        i_Player = i_Player == null ? PhotonNetwork.LocalPlayer : i_Player;

        if(i_Player != null)
        {
            if(i_Player.CustomProperties.ContainsKey(i_Key))
            {
                return (T)i_Player.CustomProperties[i_Key];
            }       
        }

        return default(T);      
    }

    /// <summary>
    /// Finds the lowest ID not used by other clients or by the IDs in i_AddCheck, restarting its
    /// scans after each bump. When i_AddCheck already has a first ID, the search starts there, so
    /// later local IDs follow on from it.
    /// </summary>
    public static int GetAvailablePlayerID(byte[] i_AddCheck = null, int i_ExcludeOnlineID = -1)
    {
        // If the base is same as the one being processed, check the max
        byte nextID = 0;
        i_ExcludeOnlineID = i_ExcludeOnlineID == -1 ? PhotonNetwork.LocalPlayer.ActorNumber : i_ExcludeOnlineID;
        if (i_AddCheck != null)
        {
            // Example: another client holds [0,1] and this one has 2 local players. The first call
            // gets [255,255], starts at 0, is pushed past 0 and 1 and returns 2. The second gets
            // [2,255], starts at 2, is bumped to 3 by its own entry and returns 3.
            if (i_AddCheck.Length != 0 && i_AddCheck[0] != byte.MaxValue)
            {
                nextID = i_AddCheck[0];
            }


            for (int i = 0; i < i_AddCheck.Length; i++)
            {
                if (nextID == i_AddCheck[i])
                {
                    nextID++;
                    i = 0;
                }
            }
        }

        Player[] playerInfos = PhotonNetwork.PlayerList;
        for (int i = 0; i < playerInfos.Length; i++)
        {
            if (playerInfos[i].ActorNumber != i_ExcludeOnlineID)
            {
                byte[] data = GetPlayerProperty<byte[]>(PLAYER_ID_KEY, playerInfos[i]);
                if (data != null && data.Length != 0)
                {
                    for (int j = 0; j < data.Length; j++)
                    {
                        if (nextID == data[j])
                        {
                            nextID++;
                            j = 0;
                            i = 0;
                        }

                        if (i_AddCheck != null)
                        {
                            for (int k = 0; k < i_AddCheck.Length; k++)
                            {
                                if (nextID == i_AddCheck[k])
                                {
                                    nextID++;
                                    k = 0;
                                    j = 0;
                                    i = 0;
                                }
                            }
                        }
                    }
                }
            }
        }

        return nextID;
    }
    #endregion

    #region GAME_FLOW
    /// <summary>
    /// Changes IsOpen only when it does not already match; a closed room cannot be joined.
    /// </summary>
    public static void LockRoom(bool i_Lock)
    {
        if (PhotonNetwork.CurrentRoom.IsOpen == i_Lock)
        {
            PhotonNetwork.CurrentRoom.IsOpen = !i_Lock;
        }
    }

    /// <summary>
    /// Starts the two-step load. It destroys networked objects, resets every client's scene and
    /// countdown flags, marks loading, and sends everyone to the empty scene. The real scene loads
    /// once CheckEmpySceneLoaded sees all clients there.
    /// </summary>
    static void LoadGameScene()
    {
        PhotonNetwork.DestroyAll();

        Player[] players = PhotonNetwork.PlayerList;
        Hashtable properties = new Hashtable() { { EMPTY_SCENE_LOADED, false }, { GAMEPLAY_SCENE_LOADED, false }, { CUTSCENE_LOADED, false }, { READY_COUNTDOWN, false } };

        for (int i = 0; i < players.Length; i++)
        {
            players[i].SetCustomProperties(properties);
        }

        m_StartLoading = true;
        PhotonNetwork.LoadLevel(SceneID.Empty.ToString());

        Singleton<WindowManager>.Instance.RemoveAllExcept(WindowID.TransitionWindow);
    }

    /// <summary>
    /// Reports each finished scene load as a player property for the master's barriers. The main
    /// menu counts only during a return, and then under GAMEPLAY_SCENE_LOADED.
    /// </summary>
    private static void OnSceneLoaded(Scene i_Scene, LoadSceneMode i_LoadSceneMode)
    {
        if (IsConnected)
        {
            if(i_Scene.name != SceneID.MainMenu.ToString() || m_IsReturning)
            {
                // Empty maps to case 0, the cutscene to 1, and any other scene, the main menu
                // included, to the gameplay flag.
                int sceneLoadedCase = 2;

                if (i_Scene.name == SceneID.Empty.ToString())
                    sceneLoadedCase = 0;
                else if (i_Scene.name == SceneID.TournamentWinCutscene.ToString())
                    sceneLoadedCase = 1;

                Hashtable loadProperties = null;
                switch (sceneLoadedCase)
                {
                    case 0:
                        loadProperties = new Hashtable() { { EMPTY_SCENE_LOADED, true } };
                        break;
                    case 1:
                        loadProperties = new Hashtable() { { CUTSCENE_LOADED, true } };
                        break;
                    default:
                        loadProperties = new Hashtable() { { GAMEPLAY_SCENE_LOADED, true } };
                        break;
                }
                PhotonNetwork.LocalPlayer.SetCustomProperties(loadProperties);
            }
        }
    }

    /// <summary>
    /// Prepares the next tournament game and starts loading it. Outside a rematch it also publishes
    /// the Gameplay state and assigns teams. Clients are sent their load command before the fade,
    /// so they begin during it.
    /// </summary>
    public static void StartLoadGame()
    {
        PlayerManager.ResetInGamePlayers();

        TournamentManager.ResetNbOfParticipants();

        if (!m_IsRematch)
        {
            SetRoomProperty(STATE_KEY, (byte)State.Gameplay);

            TeamLevelManager.TournamentTeamAssignation();
        }

        Singleton<GameModeManager>.Instance.SetGameMode(TournamentManager.NextGameMode);

        SendOthersToLoadGame(m_IsRematch); // Event sent before loading

        Transition.FadeIn(false, LoadGameScene, null);
    }

    /// <summary>
    /// Replays the current game mode without changing the room state, then goes through the normal
    /// load path.
    /// </summary>
    public static void Rematch()
    {
        GameManager.IsRematch = true;
        m_IsRematch = true;
        Singleton<GameModeManager>.Instance.SetGameMode(GameModeManager.CurrentGameMode);
        PlayerManager.ResetInGamePlayers();
        Resources.UnloadUnusedAssets();

        StartLoadGame();
    }

    /// <summary>
    /// Closes the room to new joins, records the stage for late readers and tells every client to
    /// leave the tournament or team screen.
    /// </summary>
    public static void SendToCharacterSelection(bool i_Setup = true)
    {
        LockRoom(true);
        SetRoomProperty(STATE_KEY, (byte)State.CharacterSelection);
        m_PhotonView.RPC(GO_TO_CHARACTER_SELECTION, RpcTarget.All);
    }

    /// <summary>
    /// From team selection, closes that window with controller 0 as the last back press; otherwise
    /// closes the tournament window and the side confirmation popup.
    /// </summary>
    [PunRPC]
    void OnGoToCharacterSelection()
    {
        if(IsInTeamSelection)
        {
            TeamSelectionWindow window = (TeamSelectionWindow)Singleton<WindowManager>.Instance.GetWindow(WindowID.TeamSelectionWindow);
            if(window != null)
            {
                window.SetLastBackControllerID(0);
                window.Close();
            }
        }
        else
        {
            WwiseManager.Play(SoundID.ui_menu_navigation_forward, null);
            Singleton<WindowManager>.Instance.CloseWindow(WindowID.TournamentOnlineWindow);
            Singleton<WindowManager>.Instance.CloseWindow(WindowID.SelectSidesConfirmationPopup);
        }       
    }

    /// <summary>
    /// Reopens the room unless heading to team selection, clears colour locks on the master and
    /// records the next stage. It then sends the close to the others, or to everyone when
    /// i_SendToMasterAlso is set.
    /// </summary>
    public static void CloseCSRPC(bool i_SendToMasterAlso = false, bool i_GoToTeam = false, bool i_IsGoingToLobby = false )
    {
        if(!i_GoToTeam)
        {
            LockRoom(false); 
        }

        byte[] lockedColors = new byte[8];
        for (int i = 0; i < lockedColors.Length; i++)
        {
            lockedColors[i] = byte.MaxValue;
        }

        if (IsMaster)
        {
            SetRoomPropertyBatch(new RoomProp(LOCKED_COLORS, lockedColors));
        }

        // Tournament is written when either flag is set, TeamSelection otherwise.
        State nextState = (i_GoToTeam || i_IsGoingToLobby) ? State.Tournament : State.TeamSelection;

        SetRoomProperty(STATE_KEY, (byte)nextState);

        m_PhotonView.RPC(CLOSE_CHARACTER_SELECTION, i_SendToMasterAlso ? RpcTarget.All : RpcTarget.Others, i_GoToTeam, i_IsGoingToLobby);
    }

    /// <summary>
    /// Stores the lobby flag that OnCharacterSelectionFadeDone and OnTeamSelectionBackButton later
    /// read. When heading to team selection, it advances the window before closing it.
    /// </summary>
    [PunRPC]
    void CloseCharacterSelection(bool i_GoToTeam, bool i_IsGoingToLobby)
    {
        m_IsGoingToLobby = i_IsGoingToLobby;
        if (i_GoToTeam)
        {
            CharacterSelectionWindow window = (CharacterSelectionWindow)Singleton<WindowManager>.Instance.GetWindow(WindowID.CharacterSelectionWindow);
            window.GoToNext();
        }

        Singleton<WindowManager>.Instance.CloseWindow(WindowID.CharacterSelectionWindow);

        if (IsInTeamSelection)
        {
            Singleton<WindowManager>.Instance.CloseWindow(WindowID.TeamSelectionWindow);
        }
    }

    /// <summary>
    /// Builds participant player and team ID arrays from the tournament's participant list and
    /// sends them, with rules, time and stock, to the other clients. Team modes need them to
    /// rebuild the same teams.
    /// </summary>
    public static void SendOthersToLoadGame(bool i_IsRematch)
    {
        if (i_IsRematch)
        {
            Singleton<GameManager>.Instance.StopAllSounds(false);
        }
        SettingsManager.Setup();
        
        byte[] pIDs = new byte[TournamentManager.ParticipantInfos.Length];
        byte[] tIDs = new byte[pIDs.Length];

        for (int i = 0; i < pIDs.Length; i++)
        {
            MenuPlayerInfo info = PlayerManager.GetMenuInfoByID(TournamentManager.ParticipantInfos[i].m_PlayerID, true, true);
            pIDs[i] = (byte)(info.m_PlayerID);
            tIDs[i] = (byte)info.m_TeamID;
        }

        m_PhotonView.RPC(LOAD_GAME, RpcTarget.Others, i_IsRematch, (byte)SettingsManager.CurrentGameRules, SettingsManager.GameTimeOption, (byte)SettingsManager.TargetStock, pIDs, tIDs);

    }

    /// <summary>
    /// Client side of a game start. It applies the host's rules, time and stock, sets the next game
    /// mode, sets up team participants in team modes and starts the fade.
    /// </summary>
    [PunRPC]
    void OnLoadGame(bool i_IsRematch, byte i_GameRules, float i_GameTime, byte i_Stock, byte[] i_PlayerIDs, byte[] i_TeamIDs)
    {
        PlayerManager.ResetInGamePlayers();

        SettingsManager.SetGameRules((SettingsManager.GameRules)i_GameRules);
        SettingsManager.SetGameTime(i_GameTime);
        SettingsManager.SetStockOrFirstTo(i_Stock);
        SettingsManager.Setup();

        Singleton<GameManager>.Instance.StopAllSounds(true);

        Singleton<GameModeManager>.Instance.SetGameMode(TournamentManager.NextGameMode);

        Resources.UnloadUnusedAssets();

        if (i_IsRematch)
        {
            GameManager.IsRematch = true;
            m_IsRematch = true;
        }

        if(Singleton<GameModeManager>.Instance.IsTeamMode)
        {
            TeamLevelManager.SetupClientTournamentParticipants(i_PlayerIDs, i_TeamIDs);  
        }

        // From here a client's back button in character selection is ignored.
        m_StartGame = true;

        Transition.FadeIn(false, null, null);

        Singleton<WindowManager>.Instance.RemoveAllExcept(WindowID.TransitionWindow);
    }

    public static void SendGameLoaded()
    {
        m_PhotonView.RPC(ON_GAME_LOADED, RpcTarget.All);
    }

    /// <summary>
    /// Runs on every client once all have loaded the gameplay scene. It ends the loading phase,
    /// enters Gameplay and fades out.
    /// </summary>
    [PunRPC]
    void OnGameLoaded()
    {
        m_StartLoading = false;

        ChangeState(State.Gameplay);       

        Transition.FadeOut(false);

        Singleton<GameManager>.Instance.GameSceneLoaded();
    }

    public static void SendCutsceneLoaded()
    {
        m_PhotonView.RPC(ON_CUTSCENE_LOADED, RpcTarget.All);
    }

    [PunRPC]
    void OnCutsceneLoaded()
    {
        Transition.FadeOut(false);

        Singleton<WindowManager>.Instance.AddWindow(WindowID.TournamentWinnerCSOverlay, -1, true);
    }

    public static void SendEndTutorial()
    {
        m_PhotonView.RPC(END_TUTORIAL, RpcTarget.All);
    }

    [PunRPC]
    void EndTutorial()
    {
        IntroSequence seq = FindObjectOfType<IntroSequence>();
        if(seq != null)
        {
            seq.EndTutorial();
        }
    }

    /// <summary>
    /// Reports this client ready; the master's property handler starts the countdown once every
    /// client has done so.
    /// </summary>
    public static void ReadyForCountdown()
    {
        Hashtable properties = new Hashtable() { { READY_COUNTDOWN, true } };
        PhotonNetwork.LocalPlayer.SetCustomProperties(properties);
    }

    static void SendToCountdown()
    {
        m_PhotonView.RPC(GO_TO_COUNTDOWN, RpcTarget.All);
    }

    [PunRPC]
    void GoToCountdown()
    {
        IntroSequence seq = FindObjectOfType<IntroSequence>();
        if (seq != null)
        {
            seq.GoToCountdown();
        }
    }

    [PunRPC]
    void UpdateAll()
    {
        if(IsInTournamentSelection)
        {
            TournamentOnlineWindow tosw = (TournamentOnlineWindow)Singleton<WindowManager>.Instance.GetWindow(WindowID.TournamentOnlineWindow);
            if(tosw != null)
            {
                tosw.UpdateHostClient(false);
            }       
        }
    }

    /// <summary>
    /// Any caller rebuilds every client's character selection window from the current room arrays.
    /// </summary>
    public static void RemoteUpdateCSWindow()
    {
        m_PhotonView.RPC(UPDATE_CS_WINDOW, RpcTarget.All);
    }

    [PunRPC]
    void UpdateCSWindow()
    {
        if(IsInCharacterSelection)
        {
            CharacterSelectionWindow csw = (CharacterSelectionWindow)Singleton<WindowManager>.Instance.GetWindow(WindowID.CharacterSelectionWindow);
            if (csw != null)
            {
                CharacterSelector.LoadRoster();
                byte[] chars = (byte[])GetRoomProperty<byte[]>(CHARACTERS_ID).Clone();
                byte[] cols = (byte[])GetRoomProperty<byte[]>(COLOR_ID).Clone();
                csw.UpdateAll(chars, cols, true);
            }
        }      
    }

    /// <summary>
    /// The master clears the event cache before every client is sent back to the menu. The flag
    /// chooses character selection or the tournament screen as the target.
    /// </summary>
    public static void ReturnToLobby(bool i_GoToCharacter)
    {
        if (PhotonNetwork.IsMasterClient)
        {
            PhotonNetwork.OpRemoveCompleteCache();
        }
        m_PhotonView.RPC(LOAD_LOBBY, RpcTarget.All, i_GoToCharacter);
    }

    /// <summary>
    /// Resets tournament data, pages, sounds and in-game players on every client. It sets
    /// m_IsReturning so the main menu load is reported, then fades in before switching scenes.
    /// </summary>
    [PunRPC]
    void LoadLobby(bool i_GoToCharacter)
    {
        TournamentManager.ResetAll();
        
        TournamentOnlineWindow.ResetPage();
        MainMenuWindow.ResetPage();

        Singleton<GameManager>.Instance.StopAllSounds(false);

        
        WwiseManager.Play(SoundID.MUSIC_MainMenu, null);

        byte[] lockedColors = new byte[8];
        for (int i = 0; i < lockedColors.Length; i++)
        {
            lockedColors[i] = byte.MaxValue;
        }

        if (IsMaster)
        {
            SetRoomPropertyBatch(new RoomProp(LOCKED_COLORS, lockedColors));
        }

        PlayerManager.ResetInGamePlayers();

        m_IsReturning = true;
        m_ReturnToCS = i_GoToCharacter;

        

        Transition.FadeIn(false, OnReturnFadeInDone, null);
    }

    /// <summary>
    /// Sent by the master once every client has reloaded the menu after a return; it ends the
    /// return and fades out.
    /// </summary>
    [PunRPC]
    void ReturnDone()
    {
        m_IsReturning = false;
        Transition.FadeOut(false);
    }

    /// <summary>
    /// The master loads the main menu, which AutomaticallySyncScene carries to the clients. Every
    /// client restarts the online menu path and enters the stage chosen in LoadLobby.
    /// </summary>
    private void OnReturnFadeInDone()
    {
        Singleton<WindowManager>.Instance.RemoveAllExcept(WindowID.TransitionWindow, WindowID.MessagePopup);


        if (IsMaster)
        {
            PhotonNetwork.LoadLevel(SceneID.MainMenu.ToString());
        }

        Singleton<GameManager>.Instance.OnMainMenuStartButton(GameManager.MainControllerID, GameManager.MainSelection.Online, GameManager.SubSelection.NONE);
       

        OnlineManager.State nextState = m_ReturnToCS ? OnlineManager.State.CharacterSelection : OnlineManager.State.Tournament;
        ChangeState(nextState);
    }

    /// <summary>
    /// Master only, so clients follow the page through OnRoomPropertiesUpdate.
    /// </summary>
    public static void SetTournamentPage(int i_Page)
    {
        if(IsConnected && IsMaster)
        {
            SetRoomProperty(TOURNAMENT_PAGE, (byte)i_Page);
        }
    }

    /// <summary>
    /// GameMode values are sent as bytes, a type Photon serializes; StartTournament converts them
    /// back.
    /// </summary>
    public static void RemoteStartTournament()
    {
        GameMode[] selectedGameModes = TournamentManager.SelectedGameModes;
        byte[] converted = new byte[selectedGameModes.Length];

        for (int i = 0; i < converted.Length; i++)
        {
            converted[i] = (byte)selectedGameModes[i];
        }

        m_PhotonView.RPC(START_TOURNAMENT, RpcTarget.All, converted);
    }

    /// <summary>
    /// The master clears teams and colour locks, every client builds player infos and stores the
    /// modes, then the master starts the first load.
    /// </summary>
    [PunRPC]
    void StartTournament(byte[] i_SelectedGameModes)
    {
        GameMode[] gameModes = new GameMode[i_SelectedGameModes.Length];

        for(int i = 0; i < i_SelectedGameModes.Length; i++)
        {
            gameModes[i] = (GameMode)i_SelectedGameModes[i];
        }

        byte[] lockedColors = new byte[8];

        for(int i = 0; i < lockedColors.Length; i++)
        {
            lockedColors[i] = byte.MaxValue;
        }

        if(IsMaster)
        {
            ResetTeams();
            SetRoomPropertyBatch( new RoomProp(LOCKED_COLORS, lockedColors));
        }

        Singleton<PlayerManager>.Instance.CreateOnlinePlayerInfos();

        TournamentManager.SetGameModes(gameModes);

        WwiseManager.Play(SoundID.ui_menu_navigation_forward_important, null);

        if (IsMaster)
        {
            StartLoadGame();
        }
        else
        {
            Singleton<WindowManager>.Instance.CloseWindow(WindowID.SelectSidesConfirmationPopup);
        }
    }

    public static void RemoteGoToNextTournamentGame()
    {
        m_PhotonView.RPC(GO_TO_NEXT_GAME, RpcTarget.All);
    }

    [PunRPC]
    void GoToNextTournamentGame()
    {
        TournamentProgressWindow window = (TournamentProgressWindow)Singleton<WindowManager>.Instance.GetWindow(WindowID.TournamentProgressWindow);
        if(window != null)
        {
            window.GoToNextGameSequence();
        }
    }

    public static void RemoteTournamentGameEnd()
    {
        m_PhotonView.RPC(TOURNAMENT_END, RpcTarget.All);
    }

    [PunRPC]
    void OnTournamentGameEnd()
    {
        TournamentManager.OnGameEnd();
    }

    public static void RemoteWaterSplash(byte i_FXType, SoundID i_SoundID, int i_ViewID)
    {
        m_PhotonView.RPC(REMOTE_SPLASH, RpcTarget.Others, i_FXType, (byte)i_SoundID, i_ViewID);
    }

    /// <summary>
    /// FX type 0, 1 and 2 choose the small, normal and big splash; any other value leaves fx empty.
    /// The effect and sound play at the PhotonView with the given ID, and the sender is not among
    /// the receivers.
    /// </summary>
    [PunRPC]
    void WaterSplash(byte i_FXType, byte i_SoundID, int i_ViewID)
    {
        string fx = "";
        switch(i_FXType)
        {
            case 0:
                fx = "fxWaterSplash_Small";
                break;

            case 1:
                fx = "fxWaterSplash_Normal";
                break;

            case 2:
                fx = "fxWaterSplash_Big";
                break;
        }

        PhotonView view = PhotonView.Find(i_ViewID);
        Singleton<FXManager>.Instance.Spawn(fx, view.transform.position, Quaternion.identity);

        WwiseManager.Play((SoundID)i_SoundID, view.gameObject);
    }

    /// <summary>
    /// The event is sent to all clients, the sender included, so every client spawns it from the
    /// same position and indexes.
    /// </summary>
    public static void RemoteWeatherEvent(Vector3 i_RandomPos, int i_CurrentWaveIndex, int i_WeatherIndex, bool i_IsCustom, int i_Value1, int i_Value2)
    {
        m_PhotonView.RPC(REMOTE_SPAWN_EVENT, RpcTarget.All, i_RandomPos, i_CurrentWaveIndex, i_WeatherIndex, i_IsCustom, i_Value1, i_Value2);
    }

    [PunRPC]
    void SpawnEvent(Vector3 i_RandomPos, int i_CurrentWaveIndex, int i_WeatherIndex, bool i_IsCustom, int i_Value1, int i_Value2)
    {
        SceneSingleton<WaveManager>.Instance.SpawnEvent(i_RandomPos, i_CurrentWaveIndex, i_WeatherIndex, i_IsCustom, i_Value1, i_Value2);
    }

    public static void RemoteAddScore(int i_PlayerID, int i_Score, bool i_IsBonus)
    {
        m_PhotonView.RPC(REMOTE_ADD_SCORE, RpcTarget.All, i_PlayerID, i_Score, i_IsBonus);
    }

    /// <summary>
    /// In team modes the ID is read as a TeamID and goes to the team score.
    /// </summary>
    [PunRPC]
    void AddScore(int i_ID, int i_Score, bool i_IsBonus)
    {
        if(Singleton<GameModeManager>.Instance.IsTeamMode)
        {
            TeamScoreManager.Instance.AddScore((TeamID)i_ID, i_Score);
        }
        else
        {
            SceneSingleton<ScoreManager>.Instance.AddScore(i_ID, i_Score, i_IsBonus);
        }
        
    }

    public static void RemoteAddStat(int i_PlayerID, int i_Type, object i_Value)
    {
        m_PhotonView.RPC(REMOTE_ADD_STAT, RpcTarget.All, i_PlayerID, i_Type, i_Value);
    }

    [PunRPC]
    void AddStat(int i_PlayerID, int i_Type, object i_Value)
    {
        SceneSingleton<StatsManager>.Instance.AddStat(i_PlayerID, (StatsManager.StatsType)i_Type, i_Value);
    }

    public static void RemoteProcessMVP()
    {
        m_PhotonView.RPC(REMOTE_PROCESS_MVP, RpcTarget.All);
    }

    [PunRPC]
    void ProcessMVP()
    {
        SceneSingleton<StatsManager>.Instance.ProcessMVP();
    }

    /// <summary>
    /// Sent to all, so the scorer's client handles the goal through the same path as the others.
    /// </summary>
    public static void RemoteSoccerGoal(TeamID i_TeamID, byte i_BallType, byte i_ScorerID, byte i_PasserID, bool i_IsDoublePoints, Vector3 i_BallPos, byte i_CurlingPlayerID)
    {
        m_PhotonView.RPC(REMOTE_GOAL, RpcTarget.All, i_TeamID, i_BallType, i_ScorerID, i_PasserID, i_IsDoublePoints, i_BallPos, i_CurlingPlayerID);
    }

    [PunRPC]
    void OnSoccerGoal(TeamID i_TeamID, byte i_BallType, byte i_ScorerID, byte i_PasserID, bool i_IsDoublePoints, Vector3 i_BallPos, byte i_CurlingPlayerID)
    {
        SoccerLevelManager.Instance.OnGoal(i_TeamID, i_BallType, i_ScorerID, i_PasserID, i_IsDoublePoints, i_BallPos, i_CurlingPlayerID);
    }

    /// <summary>
    /// Only the other clients receive the list; the sender is left out.
    /// </summary>
    public static void RemoteBallsList(byte[] i_BallsInfos)
    {
        m_PhotonView.RPC(REMOTE_UPDATE_BALLS_LIST, RpcTarget.Others, i_BallsInfos);
    }

    [PunRPC]
    void UpdateBallsList(byte[] i_BallsInfos)
    {
        SoccerLevelManager.Instance.RemoteFillBallsList(i_BallsInfos);
    }

    /// <summary>
    /// TeamID is sent as a byte and cast back on receipt.
    /// </summary>
    public static void RemoteOnAce(TeamID i_TeamID)
    {
        m_PhotonView.RPC(REMOTE_ON_ACE, RpcTarget.All, (byte)i_TeamID);
    }

    [PunRPC]
    void OnAce(byte i_TeamID)
    {
        DodgeballLevelManager.Instance.DisplayAce((TeamID)i_TeamID);
    }

    public static void RemoteOnOrbInTube(int i_ZonePlayerID, int i_OrbValue, bool i_IsSmall, bool i_IsGolden)
    {
        m_PhotonView.RPC(ORB_IN_TUBE, RpcTarget.All, i_ZonePlayerID, i_OrbValue, i_IsSmall, i_IsGolden);
    }

    [PunRPC]
    void OnOrbInTube(int i_ZonePlayerID, int i_OrbValue, bool i_IsSmall, bool i_IsGolden)
    {
        CollectorLevelManager.Instance.OnOrbInTube(i_ZonePlayerID, i_OrbValue, i_IsSmall, i_IsGolden);
    }

    /// <summary>
    /// Player and team are narrowed to bytes, so IDs above 255 would not arrive intact.
    /// </summary>
    public static void RemoteRoundOver(int i_WinningPlayerID, TeamID i_TeamID)
    {
        m_PhotonView.RPC(ROUND_OVER, RpcTarget.All, (byte)i_WinningPlayerID, (byte)i_TeamID);
    }

    [PunRPC]
    void OnRoundOver(byte i_WinningPlayerID, byte i_TeamID)
    {
        SettingsManager.SetupEndRound(i_WinningPlayerID, (TeamID)i_TeamID);
    }
    #endregion

    #region LOBBY_METHODS
    /// <summary>
    /// Clears the merged listing before Photon sends the rooms again, then enters Lobby.
    /// </summary>
    public override void OnJoinedLobby()
    {
        base.OnJoinedLobby();
        m_InitialRoomsList.Clear();
        ChangeState(State.Lobby);
    }

    public override void OnLeftLobby()
    {
        base.OnLeftLobby();
    }

    /// <summary>
    /// Photon sends only changed rooms. Each one is removed, replaced in place or appended by name,
    /// and the shown list is rebuilt as a copy so sorting never reorders the merged one.
    /// </summary>
    public override void OnRoomListUpdate(List<RoomInfo> i_RoomList)
    {
        base.OnRoomListUpdate(i_RoomList);
        
        foreach (RoomInfo info in i_RoomList)
        {
            int index = m_InitialRoomsList.FindIndex((room) => { return room.Name.Equals(info.Name); });
            if (info.RemovedFromList)
            {
                if (index != -1)
                {
                    m_InitialRoomsList.RemoveAt(index);
                }
            }
            else if (index != -1)
            {
                m_InitialRoomsList[index] = info;
            }
            else
            {
                m_InitialRoomsList.Add(info);
            }
        }
        m_RoomsList = new List<RoomInfo>(m_InitialRoomsList);
    }

    public override void OnLobbyStatisticsUpdate(List<TypedLobbyInfo> i_LobbyStatistics)
    {
        base.OnLobbyStatisticsUpdate(i_LobbyStatistics);
    }

    public static void SortRoomsByName()
    {
        m_RoomsList.Sort((room1, room2) =>
        {
            return room1.Name.CompareTo(room2.Name);
        });
    }

    /// <summary>
    /// Restores the merged order, in which rooms appear as first seen and updated ones keep their
    /// place.
    /// </summary>
    public static void SortRoomsByMostRecent()
    {
        m_RoomsList = new List<RoomInfo>(m_InitialRoomsList);
    }

    #endregion

    #region STRUCTS

    /// <summary>
    /// One player on a machine. m_OnlineID is -1 for entries from AddLocalPlayerInfo and the
    /// owner's actor number in AllLocalInfos; m_TeamID is byte.MaxValue and 0 in those two places.
    /// </summary>
    public struct LocalPlayerInfo
    {
        public int m_PlayerID;
        public int m_ControllerID;
        public int m_OnlineID;
        public int m_TeamID;

        public LocalPlayerInfo(int i_PlayerID, int i_ControllerID, int i_OnlineID, int i_TeamID)
        {
            m_PlayerID = i_PlayerID;
            m_ControllerID = i_ControllerID;
            m_OnlineID = i_OnlineID;
            m_TeamID = i_TeamID;
        }
    }

    /// <summary>
    /// Key and value pair collected by SetRoomPropertyBatch into one property update.
    /// </summary>
    private struct RoomProp
    {
        public string m_Key;
        public object m_Value;
        public RoomProp(string i_Key, object i_Value)
        {
            m_Key = i_Key;
            m_Value = i_Value;
        }
    }

    /// <summary>
    /// Whether a player ID is customizing its colour; kept in m_ColorProcessInfos.
    /// </summary>
    private struct ColorProcessInfo
    {
        public int m_PlayerID;
        public bool m_IsCustomizing;
        public ColorProcessInfo(int i_PlayerID, bool i_IsCustomizing)
        {
            m_PlayerID = i_PlayerID;
            m_IsCustomizing = i_IsCustomizing;
        }
    }
    #endregion
}
