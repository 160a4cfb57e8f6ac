// Stand-in engine runtime (internal): object registry, lifecycle messages by reflection, deferred Destroy, update phases.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static GameObject s_Owner;
        internal static readonly HashSet<GameObject> s_AllObjects = new HashSet<GameObject>();
        static readonly List<Component> s_Live = new List<Component>();
        static readonly List<Component> s_PendingStarts = new List<Component>();
        static readonly List<(Object obj, double time)> s_DestroyQueue = new List<(Object, double)>();
        static readonly List<Component> s_Buffer = new List<Component>();
        internal static SceneData s_BuildingScene;

        internal static bool Held(GameObject go) => s_BuildingScene != null && go.m_Scene == s_BuildingScene;
        internal static SceneData TargetScene() => s_BuildingScene ?? SceneManager.ActiveData();

        internal static Component NewComponent(Type type, GameObject owner)
        {
            var prev = s_Owner; s_Owner = owner;
            try { var c = (Component)Activator.CreateInstance(type, true); c.m_GameObject = owner; Serial.FillNulls(c, 0); return c; }
            catch (TargetInvocationException e) when (e.InnerException != null) { throw e.InnerException; }
            finally { s_Owner = prev; }
        }

        internal static Component AddComponent(GameObject go, Type type, bool checks)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            { Debug.LogError("AddComponent: " + type + " is not a component type that can be added."); return null; }
            if (type == typeof(Transform)) return go.m_Transform;
            if (type == typeof(RectTransform)) return go.m_Transform as RectTransform ?? ToRect(go);
            if (checks)
            {
                if (type.IsDefined(typeof(DisallowMultipleComponent), true) && go.GetComponent(type) != null)
                { Debug.LogWarning("Can't add " + type.Name + " to " + go.name + ": it disallows multiple components."); return null; }
                foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                    foreach (var t in new[] { rc.m_Type0, rc.m_Type1 })
                        if (t != null && !t.IsAbstract && go.GetComponent(t) == null) AddComponent(go, t, true);
            }
            var c = NewComponent(type, go);
            go.m_Components.Add(c);
            if (go.m_Scene != null) { Register(c); if (!Held(go) && go.Live) ActivateComponent(c); }
            return c;
        }

        static RectTransform ToRect(GameObject go)
        {
            var old = go.m_Transform;
            var rt = (RectTransform)NewComponent(typeof(RectTransform), go);
            rt.m_LocalPosition = old.m_LocalPosition; rt.m_LocalRotation = old.m_LocalRotation; rt.m_LocalScale = old.m_LocalScale;
            rt.m_Parent = old.m_Parent;
            if (old.m_Parent != null) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = rt;
            foreach (var ch in old.m_Children) { ch.m_Parent = rt; rt.m_Children.Add(ch); }
            go.m_Components[0] = rt; go.m_Transform = rt;
            old.m_Destroyed = true; old.m_Registered = false;
            if (go.m_Scene != null) Register(rt);
            return rt;
        }

        static void Register(Component c)
        {
            c.m_Registered = true;
            if (!c.m_InList) { c.m_InList = true; s_Live.Add(c); }
        }

        /// <summary>Moves a root object (and its tree) to a scene's root list.</summary>
        internal static void SetScene(GameObject go, SceneData scene)
        {
            if (go.m_Transform.m_Parent == null) { go.m_Scene?.m_Roots.Remove(go); scene?.m_Roots.Add(go); }
            SetSceneTree(go, scene);
        }
        internal static void SetSceneTree(GameObject go, SceneData scene)
        {
            go.m_Scene = scene;
            foreach (var c in go.m_Components) { if (scene != null) Register(c); else c.m_Registered = false; }
            foreach (var ch in go.m_Transform.m_Children) SetSceneTree(ch.gameObject, scene);
        }

        internal static void ActiveChanged(GameObject go, bool was)
        {
            if (Held(go)) return;
            bool now = go.Live;
            if (!was && now) ActivateTree(go); else if (was && !now) DeactivateTree(go);
        }

        internal static void ActivateTree(GameObject go)
        {
            if (!go.Live) return;
            foreach (var c in go.m_Components.ToArray()) { if (!go.Live) return; ActivateComponent(c); }
            foreach (var ch in go.m_Transform.m_Children.ToArray()) if (ch.gameObject.m_ActiveSelf) ActivateTree(ch.gameObject);
        }

        internal static void ActivateComponent(Component c)
        {
            if (c.m_Destroyed) return;
            if (!c.m_Awoken)
            {
                c.m_Awoken = true;
                Messages.Send(c, "Awake");
                if (c.m_Destroyed || !c.m_GameObject.Live) return;
            }
            if (!c.SelfEnabled || c.m_EnabledState) return;
            c.m_EnabledState = true;
            Messages.Send(c, "OnEnable");
            if (!c.m_Started && !c.m_StartQueued) { c.m_StartQueued = true; s_PendingStarts.Add(c); }
        }

        internal static void DeactivateTree(GameObject go)
        {
            foreach (var c in go.m_Components.ToArray())
            {
                if (c.m_EnabledState) { c.m_EnabledState = false; Messages.Send(c, "OnDisable"); }
                if (c is MonoBehaviour mb) mb.StopAllCoroutines();
            }
            foreach (var ch in go.m_Transform.m_Children.ToArray()) DeactivateTree(ch.gameObject);
        }

        internal static void QueueDestroy(Object obj, float t)
        {
            if (obj is null || obj.m_Destroyed) return;
            s_DestroyQueue.Add((obj, Time.s_Time + Math.Max(0f, t)));
        }

        internal static void ProcessDestroys()
        {
            for (int pass = 0; pass < 16; pass++)
            {
                var due = s_DestroyQueue.FindAll(e => e.time <= Time.s_Time + 1e-6);
                if (due.Count == 0) return;
                s_DestroyQueue.RemoveAll(e => e.time <= Time.s_Time + 1e-6);
                foreach (var e in due) DestroyNow(e.obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.m_Destroyed) return;
            if (obj is GameObject go)
            {
                if (go.Live && !Held(go)) DeactivateTree(go);
                DestroyTree(go);
                var p = go.m_Transform.m_Parent;
                if (p != null) p.m_Children.Remove(go.m_Transform); else go.m_Scene?.m_Roots.Remove(go);
            }
            else if (obj is Transform) Debug.LogError("Destroying the Transform component is not allowed; destroy the GameObject instead.");
            else if (obj is Component c)
            {
                if (c.m_EnabledState) { c.m_EnabledState = false; Messages.Send(c, "OnDisable"); }
                if (c is MonoBehaviour mb) mb.StopAllCoroutines();
                if (c.m_Awoken) Messages.Send(c, "OnDestroy");
                c.m_Destroyed = true; c.m_Registered = false;
                c.m_GameObject?.m_Components.Remove(c);
            }
            else
            {
                if (obj is ScriptableObject) { Messages.Send(obj, "OnDisable"); Messages.Send(obj, "OnDestroy"); }
                obj.m_Destroyed = true;
            }
        }

        static void DestroyTree(GameObject go)
        {
            foreach (var c in go.m_Components.ToArray())
            {
                if (c is MonoBehaviour mb) mb.StopAllCoroutines();
                if (c.m_Awoken && !c.m_Destroyed) Messages.Send(c, "OnDestroy");
                c.m_Destroyed = true; c.m_Registered = false;
            }
            foreach (var ch in go.m_Transform.m_Children.ToArray()) DestroyTree(ch.gameObject);
            go.m_Destroyed = true;
            s_AllObjects.Remove(go);
        }

        internal static List<object> FindAll(Type type, bool first)
        {
            var list = new List<object>();
            bool wantGo = type == typeof(GameObject);
            foreach (var c in s_Live)
            {
                if (!c.m_Registered || c.m_Destroyed || !c.m_GameObject.Live) continue;
                if (wantGo) { if (c is Transform) list.Add(c.m_GameObject); }
                else if (type.IsInstanceOfType(c)) list.Add(c);
                if (first && list.Count > 0) break;
            }
            return list;
        }

        internal static void RunStarts()
        {
            for (int guard = 0; s_PendingStarts.Count > 0 && guard < 64; guard++)
            {
                var batch = s_PendingStarts.ToArray();
                s_PendingStarts.Clear();
                foreach (var c in batch)
                {
                    c.m_StartQueued = false;
                    if (c.m_Destroyed || c.m_Started || !c.m_EnabledState) continue;
                    c.m_Started = true;
                    Messages.Send(c, "Start");
                }
            }
        }

        internal static void RunPhase(string message)
        {
            s_Buffer.Clear(); s_Buffer.AddRange(s_Live);
            foreach (var c in s_Buffer)
                if (c.m_Registered && !c.m_Destroyed && c.m_EnabledState && c.m_Started) Messages.Send(c, message);
            s_Buffer.Clear();
        }

        internal static void Compact() => s_Live.RemoveAll(c => { if (c.m_Registered) return false; c.m_InList = false; return true; });

        internal static void Clear()
        {
            foreach (var go in new List<GameObject>(s_AllObjects))
            {
                go.m_Destroyed = true;
                foreach (var c in go.m_Components) { c.m_Destroyed = true; c.m_Registered = false; }
            }
            s_AllObjects.Clear(); s_Live.Clear(); s_PendingStarts.Clear(); s_DestroyQueue.Clear(); s_BuildingScene = null;
        }
    }

    /// <summary>Engine messages by reflection (private ones included), looked up once per type and name.</summary>
    internal static class Messages
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<(Type, string), MethodInfo[]> s_Cache = new Dictionary<(Type, string), MethodInfo[]>();

        static MethodInfo[] Lookup(Type type, string name)
        {
            if (s_Cache.TryGetValue((type, name), out var ms)) return ms;
            var found = new List<MethodInfo>();
            for (var t = type; t != null && t != typeof(Object); t = t.BaseType)
                foreach (var m in t.GetMethods(Flags))
                    if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition
                        && !found.Exists(f => f.GetParameters().Length == m.GetParameters().Length && f.GetBaseDefinition() == m.GetBaseDefinition()))
                        found.Add(m);
            return s_Cache[(type, name)] = found.ToArray();
        }

        internal static void Send(Object target, string name)
        {
            foreach (var m in Lookup(target.GetType(), name))
                if (m.GetParameters().Length == 0) { Call(target, m, null); return; }
        }

        internal static bool SendArg(Object target, string name, object arg)
        {
            MethodInfo none = null;
            foreach (var m in Lookup(target.GetType(), name))
            {
                var ps = m.GetParameters();
                if (ps.Length == 0) { none ??= m; continue; }
                var pt = ps[0].ParameterType;
                if (arg == null ? !pt.IsValueType : pt.IsInstanceOfType(arg)) { Call(target, m, new[] { arg }); return true; }
            }
            if (none != null) { Call(target, none, null); return true; }
            return false;
        }

        static void Call(Object target, MethodInfo m, object[] args)
        {
            try
            {
                var r = m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
                // Any message that returns IEnumerator is started as a coroutine here, Awake and
                // Update included; Unity runs Start and some event messages as coroutines, but not
                // Awake or Update.
                if (r is IEnumerator e && target is MonoBehaviour mb) mb.StartCoroutine(e);
            }
            catch (Exception ex) { Debug.LogException(ex); }
        }
    }
}
