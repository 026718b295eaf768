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

// The engine's part for the game: the data and save folders, the first scene, frames at 60 per second of game time,
// and the player's commands, one a line. The program and the tests both go through it.
public class GameHost
{
    public const float FRAME_TIME = 1f / 60f;
    public const string FIRST_SCENE = "SceneLauncher";

    private static readonly FieldInfo s_WindowsField = typeof(WindowManager).GetField("m_Windows", BindingFlags.Instance | BindingFlags.NonPublic);

    private readonly TextWriter m_Out;
    private List<string> m_OpenWindows = new List<string>();

    public bool HasQuit { get; private set; }

    public GameHost(TextWriter i_Out)
    {
        m_Out = i_Out;
    }

    public void Boot(string i_SavePath = null)
    {
        Engine.Reset();
        Engine.DataPath = AppContext.BaseDirectory;
        Engine.SavePath = i_SavePath ?? Path.Combine(AppContext.BaseDirectory, "save");
        SceneManager.sceneLoaded += OnSceneLoaded;
        SceneManager.LoadScene(FIRST_SCENE);
        Step();
    }

    public void Run(TextReader i_In)
    {
        string line;
        while (!HasQuit && (line = i_In.ReadLine()) != null)
        {
            Execute(line);
        }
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
        int frames = Math.Max(1, (int)Math.Round(i_Seconds / FRAME_TIME));
        for (int i = 0; i < frames && !HasQuit; i++)
            Step();
    }

    public void Execute(string i_Line)
    {
        string[] words = i_Line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return;

        try
        {
            switch (words[0])
            {
                case "press":
                    Rewired.ReInput.SetButton(int.Parse(words[1]), words[2], true);
                    Step();
                    break;
                case "release":
                    Rewired.ReInput.SetButton(int.Parse(words[1]), words[2], false);
                    Step();
                    break;
                case "axis":
                    Rewired.ReInput.SetAxis(int.Parse(words[1]), words[2], float.Parse(words[3], CultureInfo.InvariantCulture));
                    Step();
                    break;
                case "wait":
                    Wait(float.Parse(words[1], CultureInfo.InvariantCulture));
                    break;
                case "click":
                    Click(words[1], words[2], words.Length > 3 ? words[3] : null);
                    Step();
                    break;
                case "look":
                    Look();
                    break;
                case "focus":
                    Engine.SetFocus(words.Length < 2 || words[1] != "lost");
                    Step();
                    break;
                case "quit":
                    Quit();
                    break;
                default:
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
        List<BaseWindow> windows = new List<BaseWindow>();
        if (!WindowManager.Exists())
            return windows;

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
        return OpenWindows().OfType<T>().FirstOrDefault();
    }

    public static List<string> Texts(BaseWindow i_Window)
    {
        return i_Window.GetComponentsInChildren<TMP_Text>(true).Select(t => t.text).Where(t => !string.IsNullOrEmpty(t)).ToList();
    }

    private void Look()
    {
        foreach (BaseWindow window in OpenWindows())
        {
            m_Out.WriteLine("window " + window.name + (window.IsActive ? "" : " (inactive)"));
            foreach (string text in Texts(window))
                m_Out.WriteLine("  text: " + text.Replace("\n", " / "));
        }
        GameObject selected = EventSystem.current != null ? EventSystem.current.currentSelectedGameObject : null;
        m_Out.WriteLine("selected: " + (selected != null ? selected.name : "none"));
    }

    // What a button of that open window, wired in its prefab, would call.
    private void Click(string i_Window, string i_Method, string i_Arg)
    {
        BaseWindow window = OpenWindows().FirstOrDefault(w => w.name == i_Window || w.GetType().Name == i_Window);
        if (window == null)
        {
            m_Out.WriteLine("no open window " + i_Window);
            return;
        }

        MethodInfo method = window.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
            .FirstOrDefault(m => m.Name == i_Method && m.GetParameters().Length == (i_Arg == null ? 0 : 1));
        if (method == null)
        {
            m_Out.WriteLine("no handler " + i_Method + " on " + i_Window);
            return;
        }

        object[] args = i_Arg == null ? new object[0] : new object[] { Convert(i_Arg, method.GetParameters()[0].ParameterType) };
        method.Invoke(window, args);
    }

    private static object Convert(string i_Value, Type i_Type)
    {
        if (i_Type.IsEnum)
            return Enum.Parse(i_Type, i_Value);
        return System.Convert.ChangeType(i_Value, i_Type, CultureInfo.InvariantCulture);
    }

    private void Quit()
    {
        Engine.Quit();
        HasQuit = true;
    }

    private void WatchWindows()
    {
        List<string> open = OpenWindows().Select(w => w.name).ToList();
        foreach (string name in m_OpenWindows.Except(open))
            m_Out.WriteLine("window closed: " + name);
        foreach (string name in open.Except(m_OpenWindows))
            m_Out.WriteLine("window opened: " + name);
        m_OpenWindows = open;
    }

    private void OnSceneLoaded(Scene i_Scene, LoadSceneMode i_Mode)
    {
        m_Out.WriteLine("scene loaded: " + i_Scene.name);
    }
}
