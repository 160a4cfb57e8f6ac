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
        readonly Dictionary<int, int> ints = new Dictionary<int, int>();
        readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
        readonly HashSet<int> triggers = new HashSet<int>();

        // Stand-in record: state names played, oldest first (a hash never named by StringToHash shows as "#hash").
        [NonSerialized] public List<string> statesPlayed = new List<string>();
        // Stand-in record: the last state played or cross-faded to, null before any (and after Rebind).
        public string lastState => statesPlayed == null || statesPlayed.Count == 0 ? null : statesPlayed[statesPlayed.Count - 1];
        // Stand-in record: the last cross-fade duration (0 for Play).
        [NonSerialized] public float lastTransition;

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

        void Record(string state, float transition)
        {
            (statesPlayed ??= new List<string>()).Add(state);
            lastTransition = transition;
        }

        public void SetFloat(string name, float value) => floats[StringToHash(name)] = value;
        public void SetFloat(int id, float value) => floats[id] = value;
        public float GetFloat(string name) => GetFloat(StringToHash(name));
        public float GetFloat(int id) => floats.TryGetValue(id, out var v) ? v : 0f;
        public void SetInteger(string name, int value) => ints[StringToHash(name)] = value;
        public void SetInteger(int id, int value) => ints[id] = value;
        public int GetInteger(string name) => GetInteger(StringToHash(name));
        public int GetInteger(int id) => ints.TryGetValue(id, out var v) ? v : 0;
        public void SetBool(string name, bool value) => bools[StringToHash(name)] = value;
        public void SetBool(int id, bool value) => bools[id] = value;
        // A bool, or a trigger that is set and not yet reset.
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => bools.TryGetValue(id, out var v) ? v : triggers.Contains(id);
        public void SetTrigger(string name) => triggers.Add(StringToHash(name));
        public void SetTrigger(int id) => triggers.Add(id);
        public void ResetTrigger(string name) => triggers.Remove(StringToHash(name));
        public void ResetTrigger(int id) => triggers.Remove(id);

        public void Play(string stateName, int layer = -1, float normalizedTime = 0f) => Record(stateName, 0f);
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0f) => Record(NameOf(stateNameHash), 0f);
        public void PlayInFixedTime(string stateName, int layer = -1, float fixedTime = 0f) => Record(stateName, 0f);
        public void PlayInFixedTime(int stateNameHash, int layer = -1, float fixedTime = 0f) => Record(NameOf(stateNameHash), 0f);
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = 0f) => Record(stateName, normalizedTransitionDuration);
        public void CrossFade(int stateNameHash, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = 0f) => Record(NameOf(stateNameHash), normalizedTransitionDuration);
        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer = -1, float fixedTimeOffset = 0f) => Record(stateName, fixedTransitionDuration);
        public void CrossFadeInFixedTime(int stateNameHash, float fixedTransitionDuration, int layer = -1, float fixedTimeOffset = 0f) => Record(NameOf(stateNameHash), fixedTransitionDuration);

        // Back to the default state: parameters cleared; the record notes the rebind as a null state.
        public void Rebind()
        {
            floats.Clear(); ints.Clear(); bools.Clear(); triggers.Clear();
            Record(null, 0f);
        }
    }

    // Legacy Animation component: records what it was asked to play.
    public class Animation : Behaviour
    {
        [SerializeField] private AnimationClip m_Clip;
        public AnimationClip clip { get => m_Clip; set => m_Clip = value; }
        [NonSerialized] public List<string> played = new List<string>();   // stand-in record
        public bool isPlaying { get; private set; }
        public bool Play() { if (m_Clip == null) return false; return Play(m_Clip.name); }
        public bool Play(string animation) { (played ??= new List<string>()).Add(animation); isPlaying = true; return true; }
        public void Stop() => isPlaying = false;
    }

    // Art placeholder.
    public class AnimationClip : Object
    {
        [SerializeField] private float m_Length;
        public float length { get => m_Length; set => m_Length = value; }
    }

    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    // Evaluates straight lines between keys (sorted by time), holding the end values outside them; no keys gives 0.
    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys = new Keyframe[0];

        public AnimationCurve() { }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }

        public int length => keys?.Length ?? 0;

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
