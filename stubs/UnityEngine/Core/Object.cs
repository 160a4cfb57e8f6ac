// Stand-in for UnityEngine.Object (engine): name, instance id, destroyed-equals-null, Destroy, Instantiate, FindObjectOfType.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextId;
        internal int m_Id = ++s_NextId;
        internal string m_Name;
        internal bool m_Destroyed;

        public string name { get => GetName(); set => SetName(value); }
        internal virtual string GetName() => m_Name;
        internal virtual void SetName(string value) => m_Name = value;
        public int GetInstanceID() => m_Id;
        public override string ToString() => (name ?? "null") + " (" + GetType().FullName + ")";
        public override bool Equals(object other) => ReferenceEquals(this, other) || (other == null && m_Destroyed);
        public override int GetHashCode() => m_Id;

        static bool Dead(Object o) => o is null || o.m_Destroyed;
        public static bool operator ==(Object a, Object b) { bool da = Dead(a), db = Dead(b); return da || db ? da && db : ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !Dead(o);

        public static void Destroy(Object obj) => Engine.QueueDestroy(obj, 0f);
        public static void DontDestroyOnLoad(Object target) => SceneManagement.SceneManager.KeepOnLoad(target);

        public static Object Instantiate(Object original) => Cloner.Instantiate(original, null, false, null, null);
        public static Object Instantiate(Object original, Transform parent) => Cloner.Instantiate(original, parent, false, null, null);
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) => Cloner.Instantiate(original, parent, instantiateInWorldSpace, null, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Cloner.Instantiate(original, null, false, position, rotation);
        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Instantiate((Object)original, parent, worldPositionStays);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Instantiate((Object)original, position, rotation);

        /// <summary>Components (or GameObjects) of type T on active objects in loaded scenes; T may be an interface.</summary>
        public static T[] FindObjectsOfType<T>() { var l = new List<T>(); foreach (var o in Engine.FindAll(typeof(T), false)) l.Add((T)(object)o); return l.ToArray(); }
        /// <summary>
        /// T has no constraint here, so an interface can be searched for, unlike Unity, whose
        /// generic form requires T to derive from Object.
        /// </summary>
        public static T FindObjectOfType<T>() { foreach (var o in Engine.FindAll(typeof(T), true)) return (T)(object)o; return default; }
    }
}
