// Stand-in host loop (not a Unity type): what tests and the example call to boot, step frames, reset, register scenes and press inputs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        static string s_Root;
        static bool s_Booted;

        /// <summary>Every Debug.Log* message, in order (plain text; exceptions as their ToString()).</summary>
        public static List<string> Logs { get; } = new List<string>();
        /// <summary>Every exception logged (thrown by engine messages, coroutines, event handlers or Debug.LogException).</summary>
        public static List<Exception> Exceptions { get; } = new List<Exception>();
        /// <summary>Whether log messages are also written to the console (default true).</summary>
        public static bool ConsoleOutput { get; set; } = true;
        public static event Action OnReset;
        public static event Action LateTick;

        public static string ResourcesRoot
        {
            get => s_Root ?? Path.Combine(AppContext.BaseDirectory, "Resources");
            set { s_Root = value; AssetLoader.Clear(); }
        }

        /// <summary>Runs every [RuntimeInitializeOnLoadMethod] (BeforeSceneLoad ones before the first, empty "Boot" scene is announced).</summary>
        public static void Boot(params Assembly[] gameAssemblies)
        {
            if (s_Booted) Reset();
            s_Booted = true;
            AssetLoader.s_GameAssemblies.Clear();
            AssetLoader.s_GameAssemblies.AddRange(gameAssemblies ?? new Assembly[0]);
            var methods = new List<(MethodInfo m, RuntimeInitializeLoadType type)>();
            foreach (var a in gameAssemblies ?? new Assembly[0])
                foreach (var t in a.GetTypes())
                    foreach (var m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>() is RuntimeInitializeOnLoadMethodAttribute at && m.GetParameters().Length == 0)
                            methods.Add((m, at.loadType));
            SceneManager.ActiveData();
            foreach (var phase in new[] { RuntimeInitializeLoadType.SubsystemRegistration, RuntimeInitializeLoadType.AfterAssembliesLoaded,
                RuntimeInitializeLoadType.BeforeSplashScreen, RuntimeInitializeLoadType.BeforeSceneLoad, RuntimeInitializeLoadType.AfterSceneLoad })
            {
                if (phase == RuntimeInitializeLoadType.AfterSceneLoad) SceneManager.AnnounceFirst();
                foreach (var (m, type) in methods)
                    if (type == phase) Guard(() => m.Invoke(null, BindingFlags.DoNotWrapExceptions, null, null, null));
            }
        }

        /// <summary>One frame: input edges; scene loads; pending Starts; FixedUpdate + physics per fixed step; Update; coroutines; LateUpdate; LateTick; deferred Destroy.</summary>
        public static void Step(float dt = 1f / 60f)
        {
            Time.s_Frame++;
            Time.s_Delta = dt * Time.s_TimeScale;
            Time.s_Time += Time.s_Delta;
            Time.s_Unscaled += dt;
            Input.BeginFrame();
            SceneManager.ProcessQueue();
            Engine.RunStarts();
            double fdt = Time.s_FixedDelta;
            for (int i = 0; Time.s_FixedTime + fdt <= Time.s_Time + 1e-6; i++)
            {
                if (i >= 1000) { Time.s_FixedTime = Time.s_Time; break; }
                Time.s_FixedTime += fdt;
                Time.s_InFixed = true;
                try { Engine.RunPhase("FixedUpdate"); Guard(() => PhysicsWorld.Step((float)fdt)); }
                finally { Time.s_InFixed = false; }
            }
            Engine.RunPhase("Update");
            Scheduler.Tick(false);
            Engine.RunPhase("LateUpdate");
            Scheduler.Tick(true);
            Raise(LateTick);
            Engine.ProcessDestroys();
            Engine.Compact();
        }

        public static void StepSeconds(float seconds, float dt = 1f / 60f)
        {
            int n = (int)Math.Ceiling(seconds / dt - 1e-4);
            for (int i = 0; i < n; i++) Step(dt);
        }

        /// <summary>Steps until done() is true (checked before each frame); false if maxFrames pass first.</summary>
        public static bool StepUntil(Func<bool> done, int maxFrames = 10000)
        {
            for (int i = 0; i < maxFrames; i++) { if (done()) return true; Step(); }
            return done();
        }

        /// <summary>Destroys every object (OnDisable/OnDestroy sent) and scene, clears scene builders, events, PlayerPrefs, Time, Input, logs and loaded assets; then raises OnReset.</summary>
        public static void Reset()
        {
            foreach (var s in SceneManager.AllScenes())
                foreach (var go in s.m_Roots.ToArray()) Guard(() => Engine.DestroyNow(go));
            Scheduler.Clear();
            Engine.Clear();
            SceneManager.Reset();
            Time.Reset();
            Input.Reset();
            PlayerPrefs.DeleteAll();
            Application.Reset();
            AssetLoader.Clear();
            AssetLoader.s_GameAssemblies.Clear();
            Logs.Clear();
            Exceptions.Clear();
            s_Booted = false;
            Raise(OnReset);
        }

        /// <summary>What loading the scene name builds: GameObjects made in build land in that scene and wake after it returns.</summary>
        public static void RegisterScene(string name, Action build) => SceneManager.s_Builders[name] = build;
        public static void SetBuildScenes(params string[] names) { SceneManager.s_Build.Clear(); SceneManager.s_Build.AddRange(names); }

        public static void SetButton(string name, bool held) => Input.Set(Input.ButtonId(name), held);
        public static void SetAxis(string name, float value) => Input.SetAxis(name, value);
        public static void SetKey(KeyCode key, bool held) => Input.Set(Input.KeyId(key), held);

        static void Guard(Action a) { try { a(); } catch (Exception e) { Debug.LogException(e); } }
        static void Raise(Action ev) { if (ev != null) foreach (Action h in ev.GetInvocationList()) Guard(h); }
    }
}
