// A stand-in for UnityEngine.SceneManagement, written from this project's callers.
// A scene is a JSON list of root GameObjects: Resources/Scenes/<name>.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public struct Scene
    {
        internal int m_Handle;

        public string name
        {
            get { return SceneManager.Info(m_Handle) != null ? SceneManager.Info(m_Handle).m_Name : null; }
        }
    }

    public static class SceneManager
    {
        internal sealed class SceneInfo
        {
            public string m_Name;
        }

        private sealed class Request
        {
            public string m_Name;
            public AsyncOperation m_Operation;
        }

        internal const int DontDestroyOnLoadHandle = -1;

        // The build settings' scene list.
        private static readonly string[] s_BuildScenes =
        {
            "Preloader", "SceneLauncher", "Empty", "MainMenu", "Island01", "Soccer", "Dodgeball",
            "SnowballFight", "Collector", "Hockey", "TournamentWinCutscene"
        };

        internal static int s_ActiveHandle;
        private static int s_NextHandle = 1;
        private static bool s_FirstSceneLoaded;
        private static readonly SceneInfo s_DontDestroyOnLoad = new SceneInfo { m_Name = "DontDestroyOnLoad" };
        private static readonly Dictionary<int, SceneInfo> s_Scenes = new Dictionary<int, SceneInfo>();
        private static readonly List<Request> s_Pending = new List<Request>();

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        internal static SceneInfo Info(int i_Handle)
        {
            if (i_Handle == DontDestroyOnLoadHandle)
            {
                return s_DontDestroyOnLoad;
            }
            SceneInfo info;
            return s_Scenes.TryGetValue(i_Handle, out info) ? info : null;
        }

        public static Scene GetActiveScene()
        {
            return new Scene { m_Handle = s_ActiveHandle };
        }

        // Done at the end of the frame, as the engine does; at once when no frame runs.
        public static void LoadScene(string sceneName)
        {
            if (!CanLoad(sceneName))
            {
                return;
            }
            if (Engine.s_InFrame)
            {
                s_Pending.Add(new Request { m_Name = sceneName });
                return;
            }
            Load(sceneName);
        }

        // Done at the end of the frame; done means the scene's objects are built and awake.
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            if (!CanLoad(sceneName))
            {
                return null;
            }
            AsyncOperation operation = new AsyncOperation();
            s_Pending.Add(new Request { m_Name = sceneName, m_Operation = operation });
            return operation;
        }

        private static int BuildIndexOf(string i_Name)
        {
            for (int i = 0; i < s_BuildScenes.Length; i++)
            {
                if (string.Equals(s_BuildScenes[i], i_Name, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            return -1;
        }

        private static string SceneFile(string i_Name)
        {
            return JsonAssets.FindFile(Path.Combine(Engine.DataPath, "Resources", "Scenes"), i_Name + ".json");
        }

        private static bool CanLoad(string i_Name)
        {
            // A name is also accepted when it has a scene file but isn't in the build list, where
            // Unity would refuse to load it.
            if (i_Name != null && (BuildIndexOf(i_Name) >= 0 || SceneFile(i_Name) != null))
            {
                return true;
            }
            Debug.LogError("Scene '" + i_Name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
            return false;
        }

        // End of frame: the loads asked during the frame.
        internal static void ProcessPending()
        {
            while (s_Pending.Count > 0)
            {
                Request request = s_Pending[0];
                s_Pending.RemoveAt(0);
                Load(request.m_Name);
                if (request.m_Operation != null)
                {
                    request.m_Operation.Complete();
                }
            }
        }

        private static void Load(string i_Name)
        {
            bool first = !s_FirstSceneLoaded;
            s_FirstSceneLoaded = true;
            if (first)
            {
                Engine.RunInitializeMethods(RuntimeInitializeLoadType.BeforeSceneLoad);
            }

            // The scene left: its objects go, but those kept by DontDestroyOnLoad.
            foreach (GameObject root in Engine.RootsExcept(DontDestroyOnLoadHandle))
            {
                Engine.DestroyNow(root);
            }
            s_Scenes.Clear();

            int newHandle = s_NextHandle++;
            s_Scenes[newHandle] = new SceneInfo { m_Name = BuildIndexOf(i_Name) >= 0 ? s_BuildScenes[BuildIndexOf(i_Name)] : i_Name };
            s_ActiveHandle = newHandle;

            List<GameObject> roots = new List<GameObject>();
            string file = SceneFile(i_Name);
            if (file == null)
            {
                Debug.LogWarning("Scene '" + i_Name + "' has no Resources/Scenes/" + i_Name + ".json: loaded empty.");
            }
            else
            {
                JsonElement? read = JsonAssets.ReadFile(file);
                if (read != null)
                {
                    JsonElement root = read.Value;
                    IEnumerable<JsonElement> elements = root.ValueKind == JsonValueKind.Array ? root.EnumerateArray() : (IEnumerable<JsonElement>)new JsonElement[] { root };
                    roots = JsonAssets.BuildGameObjects(elements, false, file, null);
                }
            }
            Time.s_LevelLoadTime = Time.s_InFixedStep ? Time.s_FixedTime : Time.s_Time;

            Engine.Wake(roots.ToArray());

            Action<Scene, LoadSceneMode> loaded = sceneLoaded;
            if (loaded != null)
            {
                foreach (Action<Scene, LoadSceneMode> handler in loaded.GetInvocationList())
                {
                    try
                    {
                        // Handlers always get Single, because this stub never loads a scene
                        // additively.
                        handler(new Scene { m_Handle = newHandle }, LoadSceneMode.Single);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }

            if (first)
            {
                Engine.RunInitializeMethods(RuntimeInitializeLoadType.AfterSceneLoad);
            }
        }

        internal static void Clear()
        {
            s_Pending.Clear();
            s_Scenes.Clear();
            s_ActiveHandle = 0;
            s_FirstSceneLoaded = false;
            sceneLoaded = null;
        }
    }
}
