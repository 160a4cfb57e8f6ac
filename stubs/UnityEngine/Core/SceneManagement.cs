// Stand-in for UnityEngine.SceneManagement (engine): scenes built by host-registered builders, Single/Additive loads on the next frame.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    internal sealed class SceneData
    {
        static int s_Next;
        internal readonly int m_Handle = ++s_Next;
        internal string m_Name;
        internal int m_BuildIndex = -1;
        internal bool m_Loaded = true;
        internal readonly List<GameObject> m_Roots = new List<GameObject>();
    }

    public struct Scene : IEquatable<Scene>
    {
        internal readonly SceneData m_Data;
        internal Scene(SceneData data) { m_Data = data; }
        public string name => m_Data?.m_Name;
        public int handle => m_Data?.m_Handle ?? 0;
        /// <summary>
        /// A default Scene gives an empty array and a scene that is not loaded still returns its
        /// roots in this stub, unlike Unity, which throws an ArgumentException for an invalid or
        /// unloaded scene.
        /// </summary>
        public GameObject[] GetRootGameObjects() => m_Data == null ? new GameObject[0] : m_Data.m_Roots.FindAll(g => !g.m_Destroyed).ToArray();
        public bool Equals(Scene other) => m_Data == other.m_Data;
        public override bool Equals(object o) => o is Scene s && Equals(s);
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        sealed class Request { public string name; public int index; public LoadSceneMode mode; public AsyncOperation op; public int frame; public SceneData data; }
        static readonly List<SceneData> s_Loaded = new List<SceneData>();
        static SceneData s_Active, s_Kept;
        static readonly List<Request> s_Queue = new List<Request>();
        internal static readonly Dictionary<string, Action> s_Builders = new Dictionary<string, Action>();
        internal static readonly List<string> s_Build = new List<string>();

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        /// <summary>Loaded scenes in load order, additive ones still loading included (the DontDestroyOnLoad scene is not counted).</summary>
        public static int sceneCount => s_Loaded.Count;
        public static Scene GetSceneAt(int index)
        {
            if (index < 0 || index >= s_Loaded.Count) throw new ArgumentException("Invalid scene index " + index);
            return new Scene(s_Loaded[index]);
        }
        public static Scene GetActiveScene() => new Scene(ActiveData());

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => LoadSceneAsync(sceneName, mode);
        /// <summary>
        /// A name that matches no build entry is still queued here, and it loads as an empty scene
        /// when no builder is registered under its name, unlike Unity, which logs an error and
        /// returns null for a scene not added to the build settings.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            string n = Short(sceneName);
            return Queue(n, s_Build.FindIndex(b => Short(b) == n), mode, sceneName);
        }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (sceneBuildIndex < 0 || sceneBuildIndex >= s_Build.Count)
            {
                Debug.LogError("Scene with build index " + sceneBuildIndex + " couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            return Queue(Short(s_Build[sceneBuildIndex]), sceneBuildIndex, mode, s_Build[sceneBuildIndex]);
        }

        static AsyncOperation Queue(string name, int index, LoadSceneMode mode, string full)
        {
            var r = new Request { name = name, index = index, mode = mode, op = new AsyncOperation(), frame = Time.frameCount };
            s_Queue.Add(r);
            if (!s_Builders.ContainsKey(name) && full != null && s_Builders.ContainsKey(full)) r.name = full;
            // As in the engine, an additive scene takes its place in the scene list (not loaded yet) at once.
            if (mode == LoadSceneMode.Additive) s_Loaded.Add(r.data = new SceneData { m_Name = Short(r.name), m_BuildIndex = index, m_Loaded = false });
            return r.op;
        }
        static string Short(string n)
        {
            if (string.IsNullOrEmpty(n)) return n ?? "";
            int i = n.LastIndexOf('/'); if (i >= 0) n = n.Substring(i + 1);
            return n.EndsWith(".unity") ? n.Substring(0, n.Length - 6) : n;
        }

        static void Raise<T>(T ev, Action<T> call) where T : Delegate
        {
            if (ev == null) return;
            foreach (var d in ev.GetInvocationList())
                try { call((T)d); } catch (Exception e) { Debug.LogException(e); }
        }

        internal static SceneData ActiveData()
        {
            // With no scene loaded yet, this stub makes an empty scene named Boot the active one
            // on first request, whereas in Unity an active scene always exists from startup.
            if (s_Active == null) { s_Active = new SceneData { m_Name = "Boot" }; s_Loaded.Add(s_Active); }
            return s_Active;
        }
        internal static void AnnounceFirst()
        {
            var s = ActiveData();
            Raise(activeSceneChanged, h => h(default, new Scene(s)));
            Raise(sceneLoaded, h => h(new Scene(s), LoadSceneMode.Single));
        }

        internal static void KeepOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null || go.m_Scene == null) return;
            var root = go.transform.root.gameObject;
            s_Kept ??= new SceneData { m_Name = "DontDestroyOnLoad" };
            if (root.m_Scene != s_Kept) Engine.SetScene(root, s_Kept);
        }

        /// <summary>Runs the loads requested before this frame (called at the start of EngineHost.Step).</summary>
        internal static void ProcessQueue()
        {
            foreach (var r in s_Queue.ToArray())
            {
                if (r.frame >= Time.frameCount || !r.op.allowSceneActivation) continue;
                s_Queue.Remove(r);
                Load(r);
            }
        }

        static void Load(Request r)
        {
            var old = ActiveData();
            if (r.mode == LoadSceneMode.Single)
                foreach (var s in s_Loaded.ToArray())
                {
                    foreach (var go in s.m_Roots.ToArray()) Engine.DestroyNow(go);
                    s.m_Loaded = false; s_Loaded.Remove(s);
                    Raise(sceneUnloaded, h => h(new Scene(s)));
                }
            var d = r.data ?? new SceneData { m_Name = Short(r.name), m_BuildIndex = r.index };
            if (!s_Loaded.Contains(d)) s_Loaded.Add(d);
            d.m_Loaded = true;
            if (r.mode == LoadSceneMode.Single) s_Active = d;
            var prev = Engine.s_BuildingScene;
            Engine.s_BuildingScene = d;
            try { if (s_Builders.TryGetValue(r.name, out var build)) build?.Invoke(); }
            catch (Exception e) { Debug.LogException(e); }
            finally { Engine.s_BuildingScene = prev; }
            foreach (var go in d.m_Roots.ToArray()) Engine.ActivateTree(go);
            if (s_Kept != null) foreach (var go in s_Kept.m_Roots.ToArray()) Engine.ActivateTree(go);
            if (r.mode == LoadSceneMode.Single)
            {
                Raise(activeSceneChanged, h => h(new Scene(old), new Scene(d)));
            }
            Raise(sceneLoaded, h => h(new Scene(d), r.mode));
            r.op.Complete();
        }

        internal static void Reset()
        {
            foreach (var s in s_Loaded) s.m_Loaded = false;
            s_Loaded.Clear(); s_Queue.Clear(); s_Builders.Clear(); s_Build.Clear();
            s_Active = null; s_Kept = null;
            sceneLoaded = null; sceneUnloaded = null; activeSceneChanged = null;
        }
        internal static IEnumerable<SceneData> AllScenes() { foreach (var s in s_Loaded.ToArray()) yield return s; if (s_Kept != null) yield return s_Kept; }
    }
}
