// Stand-in for UnityEngine.Animator, Animation, AnimationClip, AnimationCurve and Keyframe (engine): records parameters and states played; curves evaluate linearly.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // Nothing is animated: parameters are kept by hash, and every state played or cross-faded is recorded.
    public class Animator : Behaviour
    {
        static readonly Dictionary<int, string> names = new Dictionary<int, string>();

        readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();

        // Stand-in record: state names played, oldest first (a hash never named by StringToHash shows as "#hash").
        [NonSerialized] public List<string> statesPlayed = new List<string>();
        // Stand-in record: the last state played or cross-faded to, null before any (and after Rebind).
        public string lastState => statesPlayed == null || statesPlayed.Count == 0 ? null : statesPlayed[statesPlayed.Count - 1];

        // A fixed hash of the name (FNV-1a); the name is remembered so records can show it.
        public static int StringToHash(string name)
        {
            unchecked
            {
                uint h = 2166136261;
                foreach (char c in name ?? "") { h ^= c; h *= 16777619; }
                lock (names) names[(int)h] = name;
                return (int)h;
            }
        }
        static string NameOf(int hash) { lock (names) return names.TryGetValue(hash, out var n) ? n : "#" + hash; }

        void Record(string state) => (statesPlayed ??= new List<string>()).Add(state);

        public void SetFloat(string name, float value) => floats[StringToHash(name)] = value;
        public void SetBool(string name, bool value) => bools[StringToHash(name)] = value;
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => bools.TryGetValue(id, out var v) && v;

        public void PlayInFixedTime(string stateName, int layer = -1, float fixedTime = 0f) => Record(stateName);
        public void PlayInFixedTime(int stateNameHash, int layer = -1, float fixedTime = 0f) => Record(NameOf(stateNameHash));
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = 0f) => Record(stateName);
        public void CrossFadeInFixedTime(int stateNameHash, float fixedTransitionDuration, int layer = -1, float fixedTimeOffset = 0f) => Record(NameOf(stateNameHash));

        // Back to the default state: parameters cleared; the record notes the rebind as a null state.
        public void Rebind()
        {
            floats.Clear(); bools.Clear();
            Record(null);
        }
    }

    // Legacy Animation component: plays nothing.
    public class Animation : Behaviour
    {
        [SerializeField] private AnimationClip m_Clip;
        public AnimationClip clip { get => m_Clip; set => m_Clip = value; }
        public bool Play() { if (m_Clip == null) return false; return Play(m_Clip.name); }
        public bool Play(string animation) => true;
        public void Stop() { }
    }

    // Art placeholder.
    public class AnimationClip : Object
    {
    }

    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
    }

    // Evaluates straight lines between keys (sorted by time), holding the end values outside them; no keys gives 0.
    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys = new Keyframe[0];

        public AnimationCurve() { }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }


        public float Evaluate(float time)
        {
            if (keys == null || keys.Length == 0) return 0f;
            var k = (Keyframe[])keys.Clone();
            Array.Sort(k, (a, b) => a.time.CompareTo(b.time));
            if (time <= k[0].time) return k[0].value;
            for (int i = 1; i < k.Length; i++)
            {
                if (time <= k[i].time)
                {
                    float span = k[i].time - k[i - 1].time;
                    float t = span <= 0f ? 1f : (time - k[i - 1].time) / span;
                    return k[i - 1].value + (k[i].value - k[i - 1].value) * t;
                }
            }
            return k[k.Length - 1].value;
        }
    }
}
