// Stand-in for UnityEngine.GameObject (engine): components, tag, layer, active state, component searches, SendMessage.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal SceneData m_Scene;
        string m_Tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, Engine.TargetScene(), false) { }
        public GameObject(string name, params Type[] components) : this(name) { foreach (var t in components) AddComponent(t); }
        internal GameObject(string name, SceneData scene, bool rect)
        {
            m_Name = name;
            m_Transform = (Transform)Engine.NewComponent(rect ? typeof(RectTransform) : typeof(Transform), this);
            m_Components.Add(m_Transform);
            Engine.s_AllObjects.Add(this);
            if (scene != null) Engine.SetScene(this, scene);
        }

        public GameObject gameObject => this;
        public Transform transform => m_Transform;
        /// <summary>
        /// Any int is stored as the layer here, unlike Unity, which accepts only 0 to 31 and logs
        /// an error for anything else.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any non-empty string is taken as the tag, and null or empty becomes "Untagged", unlike
        /// Unity, which throws when the tag is not defined in the tag manager.
        /// </summary>
        public string tag { get => m_Tag; set => m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
        public bool CompareTag(string tag) => m_Tag == tag;
        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy { get { for (var t = m_Transform; t != null; t = t.m_Parent) if (!t.gameObject.m_ActiveSelf) return false; return true; } }
        internal bool Live => m_Scene != null && !m_Destroyed && activeInHierarchy;

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            bool was = Live;
            m_ActiveSelf = value;
            bool now = Live;
            if (Engine.Held(this)) return;
            if (!was && now) Engine.ActivateTree(this);
            else if (was && !now) Engine.DeactivateTree(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type) => Engine.AddComponent(this, type, true);

        public T GetComponent<T>() { foreach (var c in m_Components) if (c is T t) return t; return default; }
        public Component GetComponent(Type type) { foreach (var c in m_Components) if (type.IsInstanceOfType(c)) return c; return null; }
        public T[] GetComponents<T>() { var l = new List<T>(); GetComponents(l); return l.ToArray(); }
        public void GetComponents<T>(List<T> results) { results.Clear(); foreach (var c in m_Components) if (c is T t) results.Add(t); }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) { var l = new List<T>(); Collect(this, includeInactive, l, true); return l.Count > 0 ? l[0] : default; }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) { var l = new List<T>(); Collect(this, includeInactive, l, false); return l.ToArray(); }

        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);
        public T GetComponentInParent<T>(bool includeInactive)
        {
            for (var t = m_Transform; t != null; t = t.m_Parent)
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
                var c = t.gameObject.GetComponent<T>(); if (c != null) return c;
            }
            return default;
        }

        static void Collect<T>(GameObject go, bool inactive, List<T> list, bool first)
        {
            if (!inactive && !go.activeInHierarchy) return;
            Walk(go, inactive, list, first);
        }
        static bool Walk<T>(GameObject go, bool inactive, List<T> list, bool first)
        {
            if (!inactive && !go.m_ActiveSelf) return false;
            foreach (var c in go.m_Components) if (c is T t) { list.Add(t); if (first) return true; }
            foreach (var ch in go.m_Transform.m_Children.ToArray()) if (Walk(ch.gameObject, inactive, list, first)) return true;
            return false;
        }

        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!activeInHierarchy) return;
            bool any = false;
            foreach (var c in m_Components.ToArray()) if (!c.m_Destroyed) any |= Messages.SendArg(c, methodName, value);
            if (!any && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
    }
}
