// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour (engine): owner object, enabled with OnEnable/OnDisable, coroutines.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;
        internal bool m_Awoken, m_EnabledState, m_Started, m_StartQueued, m_Registered, m_InList;

        public Component() { m_GameObject = Engine.s_Owner; }
        internal override string GetName() => m_GameObject?.name;
        internal override void SetName(string value) { if (m_GameObject != null) m_GameObject.name = value; }

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject?.m_Transform;
        public string tag { get => m_GameObject.tag; set => m_GameObject.tag = value; }
        public bool CompareTag(string tag) => m_GameObject.CompareTag(tag);
        internal virtual bool SelfEnabled => true;

        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => m_GameObject.GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => m_GameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => m_GameObject.GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
        /// <summary>
        /// Unity's Component also has GetComponent(Type), GetComponentInParent&lt;T&gt;(bool) and
        /// other lookups; this stub offers only these generic ones.
        /// </summary>
        public T GetComponentInParent<T>() => m_GameObject.GetComponentInParent<T>(false);
    }

    public class Behaviour : Component
    {
        [SerializeField] internal bool m_Enabled = true;
        internal override bool SelfEnabled => m_Enabled;
        public bool isActiveAndEnabled => m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy;
        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (m_GameObject == null || m_Destroyed || Engine.Held(m_GameObject)) return;
                if (value) { if (m_GameObject.Live) Engine.ActivateComponent(this); }
                else if (m_EnabledState) { m_EnabledState = false; Messages.Send(this, "OnDisable"); }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();
        public static void print(object message) => Debug.Log(message);

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (m_GameObject == null || !m_GameObject.Live || m_Destroyed)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            return Scheduler.Start(this, routine);
        }
        /// <summary>
        /// Unity can also stop a coroutine by its IEnumerator or method name; this stub only takes
        /// the Coroutine handle.
        /// </summary>
        public void StopCoroutine(Coroutine routine) { if (routine != null && routine.m_Owner == this) Scheduler.Stop(routine); }
        public void StopAllCoroutines() { foreach (var c in m_Coroutines.ToArray()) Scheduler.Stop(c); }
    }
}
