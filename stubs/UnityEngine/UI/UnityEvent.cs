// Stand-in for UnityEngine.Events (UnityAction, UnityEvent, UnityEvent<T0>): runtime listeners plus calls a prefab sets up, invoked in that order.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    // A call set up in a prefab, e.g. {"target":{"ref":"Door"}, "component":"Animator", "method":"SetTrigger", "argument":"Open"}.
    [Serializable]
    public class PersistentCall
    {
        public GameObject target;   // object that receives the call
        public string component;    // class name of the receiving component on target; empty: the GameObject itself
        public string method;       // method name; a property setter as "set_enabled"
        public string argument;     // text of the one argument (bool, number, string, enum name); empty: the event's own argument, if any

        internal void Invoke(object eventArg, Type eventArgType)
        {
            if (target == null || string.IsNullOrEmpty(method)) return;
            object receiver = target;
            if (!string.IsNullOrEmpty(component))
            {
                receiver = null;
                foreach (var c in target.GetComponents<Component>())
                    for (var t = c?.GetType(); t != null && receiver == null; t = t.BaseType)
                        if (t.Name == component || t.FullName == component) receiver = c;
                if (receiver == null) { Debug.LogError($"UnityEvent: no {component} on {target.name} for {method}"); return; }
            }
            // Preferred: with argument text, a one-parameter method it converts to (string last); else one taking
            // the event's argument; else one with no parameters.
            MethodInfo best = null; object[] args = null; int rank = 0;
            for (var t = receiver.GetType(); t != null; t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != method || m.ContainsGenericParameters) continue;
                    var ps = m.GetParameters();
                    int r = 0; object[] a = null;
                    if (ps.Length == 0) r = 1;
                    else if (ps.Length == 1 && !string.IsNullOrEmpty(argument) && TryConvert(argument, ps[0].ParameterType, out object v))
                    { r = ps[0].ParameterType == typeof(string) ? 3 : 4; a = new[] { v }; }
                    else if (ps.Length == 1 && string.IsNullOrEmpty(argument) && eventArgType != null && ps[0].ParameterType.IsAssignableFrom(eventArgType))
                    { r = 2; a = new[] { eventArg }; }
                    if (r > rank) { rank = r; best = m; args = a; }
                }
            if (best == null) { Debug.LogError($"UnityEvent: no method {method} on {receiver.GetType().Name} of {target.name}"); return; }
            try { best.Invoke(receiver, args); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw(); }
        }

        static bool TryConvert(string text, Type type, out object value)
        {
            value = null;
            try
            {
                if (type == typeof(string)) value = text;
                else if (type.IsEnum) value = Enum.Parse(type, text, true);
                else if (type.IsPrimitive) value = System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
                else return false;
                return true;
            }
            catch (Exception) { return false; }
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        // Calls a prefab set up; they keep working on Instantiate copies. Run before the runtime listeners.
        [SerializeField] private List<PersistentCall> persistentCalls = new List<PersistentCall>();

        public int GetPersistentEventCount() => persistentCalls?.Count ?? 0;
        public string GetPersistentMethodName(int index) => persistentCalls[index].method;

        protected void InvokePersistent(object arg, Type argType)
        {
            if (persistentCalls == null) return;
            foreach (var c in persistentCalls.ToArray()) c?.Invoke(arg, argType);
        }

        public override string ToString() => GetType().Name + " (" + GetPersistentEventCount() + " persistent calls)";
    }

    // Listeners added at run time are not serialized (Instantiate copies keep only the persistent calls).
    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] private List<UnityAction> listeners;

        public void AddListener(UnityAction call) { if (call != null) (listeners ??= new List<UnityAction>()).Add(call); }
        public void RemoveListener(UnityAction call) => listeners?.Remove(call);
        public void RemoveAllListeners() => listeners?.Clear();
        // Stand-in record: how many runtime listeners are attached.
        public int listenerCount => listeners?.Count ?? 0;

        public void Invoke()
        {
            InvokePersistent(null, null);
            if (listeners != null) foreach (var l in listeners.ToArray()) l();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized] private List<UnityAction<T0>> listeners;

        public void AddListener(UnityAction<T0> call) { if (call != null) (listeners ??= new List<UnityAction<T0>>()).Add(call); }
        public void RemoveListener(UnityAction<T0> call) => listeners?.Remove(call);
        public void RemoveAllListeners() => listeners?.Clear();
        public int listenerCount => listeners?.Count ?? 0;

        public void Invoke(T0 arg0)
        {
            InvokePersistent(arg0, typeof(T0));
            if (listeners != null) foreach (var l in listeners.ToArray()) l(arg0);
        }
    }
}
