// Stand-in for UnityEngine.Events (UnityAction, UnityEvent): runtime listeners, invoked in the order added.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    // Listeners added at run time are not serialized (Instantiate copies start without them).
    [Serializable]
    public class UnityEvent
    {
        [NonSerialized] private List<UnityAction> listeners;

        public void AddListener(UnityAction call) { if (call != null) (listeners ??= new List<UnityAction>()).Add(call); }

        public void Invoke()
        {
            if (listeners != null) foreach (var l in listeners.ToArray()) l();
        }
    }
}
