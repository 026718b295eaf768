/*
 * Boot resets the engine, applies an optional seed, sets the data and save folders, hooks scene
 * loads and loads the first scene, then runs one frame. Run passes each input line to Execute
 * until the input ends or the game quits. Most commands act and then advance one frame through
 * Step, and each Step also prints the windows that opened or closed since the previous one. Window
 * lists are read by reflection from the WindowManager's private list. The server commands play
 * extra clients against the in-process Photon server and remember the rooms they open by name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Photon.Pun;

// The engine's part for the game: the data and save folders, the first scene, frames at 60 per second of game time,
// and the player's commands, one a line. The program and the tests both go through it.
public class GameHost
{
    /// <summary>
    /// Each Step advances game time by exactly this much, whatever the real time taken, and Wait
    /// turns seconds into a count of these frames.
    /// </summary>
    public const float FRAME_TIME = 1f / 60f;
    public const string FIRST_SCENE = "SceneLauncher";

    /// <summary>
    /// Reflection handle on WindowManager's private m_Windows instance field. If that field is
    /// renamed, GetField returns null and OpenWindows throws on its first use.
    /// </summary>
    private static readonly FieldInfo s_WindowsField = typeof(WindowManager).GetField("m_Windows", BindingFlags.Instance | BindingFlags.NonPublic);

    /// <summary>
    /// Every report, event line and error message of the host goes to this writer.
    /// </summary>
    private readonly TextWriter m_Out;
    /// <summary>
    /// The window set seen at the last Step; WatchWindows compares the current set against it,
    /// prints the differences, then replaces it.
    /// </summary>
    private List<BaseWindow> m_OpenWindows = new List<BaseWindow>();
    /// <summary>
    /// Rooms opened by "server room", keyed by the name given, so "server join NAME" can reach a
    /// room the local client is not in; opening a second room with the same name replaces the
    /// entry.
    /// </summary>
    private Dictionary<string, Photon.Realtime.Room> m_ServerRooms = new Dictionary<string, Photon.Realtime.Room>();

    // The program ends when the game quits, as it does on `quit`.
    public bool HasQuit => Engine.QuitRequested;

    public GameHost(TextWriter i_Out)
    {
        m_Out = i_Out;
    }

    // A seed makes the run repeat itself: the game's random draws come out the same each time.
    public void Boot(string i_SavePath = null, int? i_Seed = null)
    {
        // Called before the seed and the paths are set, so they are applied to the reset engine.
        Engine.Reset();
        if (i_Seed.HasValue)
            UnityEngine.Random.InitState(i_Seed.Value);
        Engine.DataPath = AppContext.BaseDirectory;
        // Without a save path, saves go to a "save" folder under the same base directory that
        // serves as the data path.
        Engine.SavePath = i_SavePath ?? Path.Combine(AppContext.BaseDirectory, "save");
        // Subscribed before the load, so the first scene's load is reported as well.
        SceneManager.sceneLoaded += OnSceneLoaded;
        SceneManager.LoadScene(FIRST_SCENE);
        // One frame at boot, so the first scene's load and any windows it opens are reported
        // before the first command is read.
        Step();
    }

    public void Run(TextReader i_In)
    {
        string line;
        // HasQuit is checked before each read, so after a quit command no further line is read.
        while (!HasQuit && (line = i_In.ReadLine()) != null)
        {
            Execute(line);
        }
        // If the input ends without a quit command, the game is still told to quit.
        if (!HasQuit)
            Quit();
    }

    public void Step()
    {
        Engine.Step(FRAME_TIME);
        WatchWindows();
    }

    public void Wait(float i_Seconds)
    {
        // Seconds are rounded to whole frames, with at least one frame: 0.5 s gives 0.5 / (1/60) =
        // 30 frames, while 0, 0.001 or a negative value round to 0 or less and become 1. The loop
        // stops early if the game quits.
        int frames = Math.Max(1, (int)Math.Round(i_Seconds / FRAME_TIME));
        for (int i = 0; i < frames && !HasQuit; i++)
            Step();
    }

    public void Execute(string i_Line)
    {
        // A null separator array splits on any whitespace, and RemoveEmptyEntries drops runs of
        // it, so a blank or all-space line yields no words and is ignored.
        string[] words = i_Line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return;

        // A missing word makes indexing throw IndexOutOfRangeException, and an unparsable number
        // throws FormatException; both are caught below and reported as one bad command line.
        // Other exceptions, such as OverflowException from a number too large for int, leave
        // Execute.
        try
        {
            switch (words[0])
            {
                case "press":
                    // press and release take a player number and an action name, apply the button
                    // state, then run one frame so the game reads it.
                    Rewired.ReInput.SetButton(int.Parse(words[1]), words[2], true);
                    Step();
                    break;
                case "release":
                    Rewired.ReInput.SetButton(int.Parse(words[1]), words[2], false);
                    Step();
                    break;
                case "axis":
                    // The invariant culture makes "0.5" parse the same on any system locale.
                    Rewired.ReInput.SetAxis(int.Parse(words[1]), words[2], float.Parse(words[3], CultureInfo.InvariantCulture));
                    Step();
                    break;
                case "wait":
                    Wait(float.Parse(words[1], CultureInfo.InvariantCulture));
                    break;
                case "click":
                    // click WINDOW METHOD [ARG]; the optional fourth word becomes the single
                    // argument.
                    Click(words[1], words[2], words.Length > 3 ? words[3] : null);
                    Step();
                    break;
                case "look":
                    Look();
                    break;
                case "focus":
                    // "focus" alone or followed by any word but "lost" gives the game focus; only
                    // "focus lost" takes it away.
                    Engine.SetFocus(words.Length < 2 || words[1] != "lost");
                    Step();
                    break;
                case "server":
                    Server(words);
                    Step();
                    break;
                case "quit":
                    // No Step follows, and Run's loop then ends on HasQuit.
                    Quit();
                    break;
                default:
                    // An unknown command only prints a line; nothing is executed and no frame
                    // runs.
                    m_Out.WriteLine("unknown command: " + words[0]);
                    break;
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException)
        {
            m_Out.WriteLine("bad command: " + i_Line);
        }
    }

    // The open windows, top first.
    public List<BaseWindow> OpenWindows()
    {
        // Without a WindowManager the list is empty. Otherwise every entry is inserted at the
        // front, which reverses the manager's order: entries [A, B, C] come out as [C, B, A].
        List<BaseWindow> windows = new List<BaseWindow>();
        if (!WindowManager.Exists())
            return windows;

        // Each entry's own type is queried for a public field named m_Window, and entries whose
        // m_Window is null are skipped.
        foreach (object info in (IList)s_WindowsField.GetValue(WindowManager.Instance))
        {
            BaseWindow window = (BaseWindow)info.GetType().GetField("m_Window").GetValue(info);
            if (window != null)
                windows.Insert(0, window);
        }
        return windows;
    }

    public T Window<T>() where T : BaseWindow
    {
        // Returns the topmost open window of type T or of a type derived from it, or null when
        // there is none.
        return OpenWindows().OfType<T>().FirstOrDefault();
    }

    public static List<string> Texts(BaseWindow i_Window)
    {
        // Inactive children are included, and labels with null or empty text are left out.
        return i_Window.GetComponentsInChildren<TMP_Text>(true).Select(t => t.text).Where(t => !string.IsNullOrEmpty(t)).ToList();
    }

    private void Look()
    {
        foreach (BaseWindow window in OpenWindows())
        {
            m_Out.WriteLine("window " + window.name + (window.IsActive ? "" : " (inactive)"));
            // Newlines in a label become " / ", so each text stays on one output line.
            foreach (string text in Texts(window))
                m_Out.WriteLine("  text: " + text.Replace("\n", " / "));
        }
        // The scene may have no EventSystem, in which case "none" is printed.
        GameObject selected = EventSystem.current != null ? EventSystem.current.currentSelectedGameObject : null;
        m_Out.WriteLine("selected: " + (selected != null ? selected.name : "none"));
    }

    // What a button of that open window, wired in its prefab, would call.
    private void Click(string i_Window, string i_Method, string i_Arg)
    {
        // The window is matched by its GameObject name or its class name, and the topmost match
        // wins when several windows match.
        BaseWindow window = OpenWindows().FirstOrDefault(w => w.name == i_Window || w.GetType().Name == i_Window);
        if (window == null)
        {
            m_Out.WriteLine("no open window " + i_Window);
            return;
        }

        // Only public instance methods are searched. The parameter count must be 0 without an
        // argument and 1 with one, and among overloads of the same count the first that reflection
        // returns is used.
        MethodInfo method = window.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
            .FirstOrDefault(m => m.Name == i_Method && m.GetParameters().Length == (i_Arg == null ? 0 : 1));
        if (method == null)
        {
            m_Out.WriteLine("no handler " + i_Method + " on " + i_Window);
            return;
        }

        // Conversion runs before the try. A FormatException here becomes a bad command in Execute,
        // but Enum.Parse rejects an unknown name with ArgumentException, which leaves Execute.
        object[] args = i_Arg == null ? new object[0] : new object[] { Convert(i_Arg, method.GetParameters()[0].ParameterType) };
        try
        {
            // Invoke wraps any exception thrown by the handler in TargetInvocationException, so
            // the handler's failure is printed instead of ending the run.
            method.Invoke(window, args);
        }
        catch (TargetInvocationException e)
        {
            // Only the first line of the inner stack trace is kept. If that trace is null, the
            // message ends with " at ".
            m_Out.WriteLine("[Exception] " + e.InnerException.GetType().Name + ": " + e.InnerException.Message + " at " + e.InnerException.StackTrace?.Split('\n')[0].Trim());
        }
    }

    private static object Convert(string i_Value, Type i_Type)
    {
        // Enum parameters take the member name as written, with case mattering, or its number.
        // Other types go through ChangeType with the invariant culture, so "1.5" becomes the float
        // 1.5 and "true" becomes the bool true.
        if (i_Type.IsEnum)
            return Enum.Parse(i_Type, i_Value);
        return System.Convert.ChangeType(i_Value, i_Type, CultureInfo.InvariantCulture);
    }

    // Another client of the in-process server, as OnlineManager acts on its side:
    // server room NAME [PASSWORD] | server join [NAME] | server ready | server leave | server master | server drop
    private void Server(string[] i_Words)
    {
        // The local client's current room is the default target. "join NAME" swaps in a remembered
        // room, and because TryGetValue writes null for an unknown name, joining an unknown name
        // prints "no room" even while the local client is in a room.
        Photon.Realtime.Room room = PhotonNetwork.CurrentRoom;
        if (i_Words.Length > 2 && i_Words[1] == "join")
            m_ServerRooms.TryGetValue(i_Words[2], out room);
        // Non-local players are sorted by actor number, so "leave" removes the one with the
        // highest number and "master" hands over to the one with the lowest.
        Photon.Realtime.Player[] others = room == null ? new Photon.Realtime.Player[0] : room.Players.Values.Where(p => !p.IsLocal).OrderBy(p => p.ActorNumber).ToArray();
        switch (i_Words[1])
        {
            case "room":
                // Without a password the room goes in as "pub" with an empty password; with one it
                // goes in as "pvt".
                string password = i_Words.Length > 3 ? i_Words[3] : "";
                // Eight-slot arrays start at byte.MaxValue in every slot. Only slot 0, which
                // belongs to the opener created below with player id 0, gets character 0 and color
                // 0.
                byte[] empty = Enumerable.Repeat(byte.MaxValue, 8).ToArray();
                // The character and color arrays are clones, so setting slot 0 does not touch the
                // array that the four other slot keys below share.
                byte[] chars = (byte[])empty.Clone();
                byte[] colors = (byte[])empty.Clone();
                chars[0] = 0;
                colors[0] = 0;
                // The room takes the local game's current mode, rules, time, stock, game count,
                // length, difficulty, chaos type and powerup settings. It starts with 1 total and
                // 7 max, a sum of 8 that the join command keeps.
                ExitGames.Client.Photon.Hashtable properties = new ExitGames.Client.Photon.Hashtable
                {
                    { OnlineManager.HOST_NAME_KEY, i_Words[2] }, { OnlineManager.PASSWORD_KEY, password }, { "rt", password == "" ? "pub" : "pvt" },
                    { OnlineManager.TOTAL_PLAYERS, 1 }, { OnlineManager.MAX_PLAYERS, (byte)7 }, { OnlineManager.STATE_KEY, (byte)4 },
                    { OnlineManager.GAME_MODE_KEY, (byte)GameModeManager.CurrentGameMode }, { OnlineManager.GAME_RULES, (byte)SettingsManager.DisplayedGameType },
                    { OnlineManager.TIME_KEY, SettingsManager.GameTimeOption }, { OnlineManager.STOCK_KEY, (byte)SettingsManager.TargetStock },
                    { OnlineManager.TOURNAMENT_NB_OF_GAMES, (byte)TournamentManager.NbOfGames }, { OnlineManager.GAME_LENGTH_KEY, (byte)SettingsManager.GetGameLength },
                    { OnlineManager.PARTICIPANTS_KEY, 6 }, { OnlineManager.PARTICIPANTS_DIFFICULTY_KEY, (byte)DifficultyManager.Instance.GetCurrentDifficulty() },
                    { OnlineManager.CHAOS_MODE_KEY, (byte)SettingsManager.GetChaosType }, { OnlineManager.POWERUPS_KEY, SettingsManager.PowerupsEnabled },
                    { "charid", chars }, { "colorid", colors }, { "top", (byte)0 }, { "rpid", new bool[8] }, { "conf", false },
                    { "lockcol", empty }, { "cpup", empty }, { "cpuchar", empty }, { "cpuc", empty }
                };
                // Only when a password is set is the password key among the listed keys passed to
                // OpenRoom.
                string[] listed = password == "" ? new[] { OnlineManager.HOST_NAME_KEY, "rt", OnlineManager.TOTAL_PLAYERS, OnlineManager.MAX_PLAYERS }
                    : new[] { OnlineManager.HOST_NAME_KEY, OnlineManager.PASSWORD_KEY, "rt", OnlineManager.TOTAL_PLAYERS, OnlineManager.MAX_PLAYERS };
                // The room allows 8 players, and its opener is a remote player named after the
                // room with player id 0. A null result means no room opened, and only opened rooms
                // are remembered.
                room = PhotonServer.OpenRoom(i_Words[2], 8, properties, RemotePlayer(0, i_Words[2]), listed);
                if (room != null)
                    m_ServerRooms[i_Words[2]] = room;
                m_Out.WriteLine("server: room " + i_Words[2] + (room != null ? " opened" : " not opened"));
                break;
            case "join":
                if (room == null)
                {
                    m_Out.WriteLine("server: no room");
                    break;
                }
                // Collects every id in every player's prid array, where a player without one adds
                // none, then takes the smallest free id: used [0, 2] gives 1, used [0, 1] gives 2.
                List<byte> used = room.Players.Values.SelectMany(p => (byte[])p.CustomProperties["prid"] ?? new byte[0]).ToList();
                byte id = 0;
                while (used.Contains(id))
                    id++;
                // A null player means the server would not add one, reported as a closed or full
                // room.
                Photon.Realtime.Player player = PhotonServer.AddRemotePlayer(null, room);
                if (player == null)
                {
                    m_Out.WriteLine("server: room closed or full");
                    break;
                }
                // The guest is named after its actor number and gets the free id found above.
                player.SetCustomProperties(RemotePlayer(id, "Guest " + player.ActorNumber));
                // The room's arrays are cloned and the copies are sent, so the arrays cached in
                // the room's properties are not edited in place.
                byte[] roomChars = (byte[])((byte[])room.CustomProperties["charid"]).Clone();
                byte[] roomColors = (byte[])((byte[])room.CustomProperties["colorid"]).Clone();
                // The guest's slot gets character 0 and a color equal to its id: id 2 gets color
                // 2.
                roomChars[id] = 0;
                roomColors[id] = id;
                ExitGames.Client.Photon.Hashtable set = new ExitGames.Client.Photon.Hashtable { { "charid", roomChars }, { "colorid", roomColors } };
                // Counts are updated only for rooms the local client is not in. used.Count counts
                // ids before this join, so a room with only its opener becomes total 2 and max 6,
                // keeping the sum at 8.
                if (room != PhotonNetwork.CurrentRoom)
                {
                    set[OnlineManager.TOTAL_PLAYERS] = used.Count + 1;
                    set[OnlineManager.MAX_PLAYERS] = (byte)(8 - used.Count - 1);
                }
                room.SetCustomProperties(set);
                m_Out.WriteLine("server: Guest " + player.ActorNumber + " joined " + room.Name);
                break;
            case "leave":
                // With no other players, leave does nothing. The removed player's name is read
                // afterwards from the object still held in others.
                if (others.Length > 0)
                {
                    PhotonServer.RemoveRemotePlayer(others[others.Length - 1]);
                    m_Out.WriteLine("server: " + others[others.Length - 1].CustomProperties["nameid"] + " left");
                }
                break;
            case "ready":
                // The other clients take their player joins and are ready, and have loaded what this client has loaded
                foreach (PlayerJoin_Online join in UnityEngine.Object.FindObjectsOfType<PlayerJoin_Online>())
                {
                    // A join is handed over only if its PlayerID is in another player's prid
                    // array, which every player made through RemotePlayer has.
                    Photon.Realtime.Player owner = others.FirstOrDefault(p => ((byte[])p.CustomProperties["prid"]).Contains((byte)join.PlayerID));
                    if (owner == null)
                        continue;
                    join.photonView.TransferOwnership(owner);
                    // The view state goes out twice, first with the join's own ready flag and then
                    // with ready set to true.
                    PhotonServer.SendViewState(join.photonView, join.CharacterID, join.ColorScheme, false, join.IsReady, join.SetID, join.AlternateColorID);
                    PhotonServer.SendViewState(join.photonView, join.CharacterID, join.ColorScheme, false, true, join.SetID, join.AlternateColorID);
                }
                ExitGames.Client.Photon.Hashtable loaded = new ExitGames.Client.Photon.Hashtable();
                // Only the flags among these keys that are true on the local player are copied.
                // When none is true, loaded stays empty and the loop below sends nothing.
                foreach (string key in new[] { "esl", "gsl", "cutl", "rcount" })
                {
                    if (true.Equals(PhotonNetwork.LocalPlayer.CustomProperties[key]))
                        loaded[key] = true;
                }
                for (int i = 0; i < others.Length && loaded.Count > 0; i++)
                    others[i].SetCustomProperties(loaded);
                break;
            case "master":
                if (others.Length > 0)
                    PhotonServer.SwitchMaster(others[0]);
                break;
            case "drop":
                // Ends the connection with ClientTimeout given as the cause.
                PhotonServer.DropConnection(Photon.Realtime.DisconnectCause.ClientTimeout);
                break;
            default:
                m_Out.WriteLine("unknown command: server " + i_Words[1]);
                break;
        }
    }

    private static ExitGames.Client.Photon.Hashtable RemotePlayer(byte i_PlayerID, string i_Name)
    {
        // Player properties shared by the room opener (id 0) and every guest: prid holds the
        // single given id, ctrlid holds 0, teamid holds byte.MaxValue, and nameid holds the name.
        return new ExitGames.Client.Photon.Hashtable { { "prid", new byte[] { i_PlayerID } }, { "ctrlid", new byte[] { 0 } }, { "teamid", new byte[] { byte.MaxValue } }, { "nameid", i_Name } };
    }

    private void Quit()
    {
        Engine.Quit();
    }

    private void WatchWindows()
    {
        // Closings print before openings. Going from [A, B] to [B, C] prints "window closed: A"
        // and then "window opened: C", and an unchanged set prints nothing.
        List<BaseWindow> open = OpenWindows();
        foreach (BaseWindow window in m_OpenWindows.Where(w => !open.Contains(w)))
            m_Out.WriteLine("window closed: " + window.name);
        foreach (BaseWindow window in open.Where(w => !m_OpenWindows.Contains(w)))
            m_Out.WriteLine("window opened: " + window.name);
        m_OpenWindows = open;
    }

    private void OnSceneLoaded(Scene i_Scene, LoadSceneMode i_Mode)
    {
        m_Out.WriteLine("scene loaded: " + i_Scene.name);
    }
}
