// Stand-in for CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs: its own in-memory store (apart from PlayerPrefs), cleared on EngineHost.OnReset.
using System.Collections.Generic;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    public static class ObscuredPrefs
    {
        static readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        // Hooked on every use, so a host that clears its events cannot lose the hook.
        static void Hook() { EngineHost.OnReset -= Clear; EngineHost.OnReset += Clear; }
        static void Clear() => bools.Clear();

        public static void SetBool(string key, bool value) { Hook(); bools[key] = value; }

        public static bool GetBool(string key, bool defaultValue = false)
        {
            Hook();
            return bools.TryGetValue(key, out bool v) ? v : defaultValue;
        }
    }
}
