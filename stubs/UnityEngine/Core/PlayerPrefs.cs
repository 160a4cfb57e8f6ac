// Stand-in for UnityEngine.PlayerPrefs (engine): an in-memory key store, cleared by EngineHost.Reset.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> s_Values = new Dictionary<string, object>();
        static T Get<T>(string key, T fallback) => s_Values.TryGetValue(key, out var v) && v is T t ? t : fallback;
        public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
        public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
        /// <summary>
        /// Values are kept only in memory, unlike Unity, which writes prefs to persistent storage.
        /// </summary>
        public static void SetInt(string key, int value) => s_Values[key] = value;
        public static void SetString(string key, string value) => s_Values[key] = value ?? "";
        public static void DeleteAll() => s_Values.Clear();
    }
}
