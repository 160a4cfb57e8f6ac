// Stand-in for UnityEngine.AudioSource, AudioClip, AudioListener and UnityEngine.Audio.AudioMixerGroup (engine): nothing sounds; what played is recorded.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // Art placeholder.
    public class AudioClip : Object
    {
        [SerializeField] private float m_Length;
        public float length { get => m_Length; set => m_Length = value; }
    }

    public class AudioListener : Behaviour
    {
        static AudioListener() { EngineHost.OnReset += () => volume = 1f; }
        // Master volume (0 mutes everything); only kept.
        public static float volume { get; set; } = 1f;
    }

    // Stand-in record of one sound started on a source.
    public struct AudioPlay
    {
        public AudioClip clip;
        public float pitch, volume;
        public bool oneShot;
        public override string ToString() => (clip != null ? clip.name : "null") + (oneShot ? " (one shot)" : "") + " pitch " + pitch + " volume " + volume;
    }

    public class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip m_Clip;
        [SerializeField] private float m_Pitch = 1f;
        [SerializeField] private float m_Volume = 1f;
        [SerializeField] private bool m_Loop;
        [SerializeField] private bool m_PlayOnAwake = true;
        [SerializeField] private Audio.AudioMixerGroup m_Output;

        public AudioClip clip { get => m_Clip; set => m_Clip = value; }
        public float pitch { get => m_Pitch; set => m_Pitch = value; }
        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
        public bool loop { get => m_Loop; set => m_Loop = value; }
        public bool playOnAwake { get => m_PlayOnAwake; set => m_PlayOnAwake = value; }
        public Audio.AudioMixerGroup outputAudioMixerGroup { get => m_Output; set => m_Output = value; }

        // Stand-in records: every clip started (Play and PlayOneShot), and the same with pitch and volume.
        [NonSerialized] public List<AudioClip> played = new List<AudioClip>();
        [NonSerialized] public List<AudioPlay> playLog = new List<AudioPlay>();

        bool playing;
        float startedAt;

        // Playing from Play until Stop, or until the clip's length has passed (pitch-scaled) unless it loops.
        public bool isPlaying
        {
            get
            {
                if (!playing || m_Clip == null) return false;
                if (m_Loop) return true;
                float speed = Mathf.Abs(m_Pitch) < 1e-4f ? 1e-4f : Mathf.Abs(m_Pitch);
                return Time.unscaledTime - startedAt < m_Clip.length / speed;
            }
        }

        void Log(AudioClip c, bool oneShot)
        {
            (played ??= new List<AudioClip>()).Add(c);
            (playLog ??= new List<AudioPlay>()).Add(new AudioPlay { clip = c, pitch = m_Pitch, volume = m_Volume, oneShot = oneShot });
        }

        public void Play()
        {
            if (m_Clip == null) return;
            Log(m_Clip, false);
            playing = true;
            startedAt = Time.unscaledTime;
        }
        public void Stop() => playing = false;
        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);
        public void PlayOneShot(AudioClip clip, float volumeScale) { if (clip != null) Log(clip, true); }

        // As the engine does: a source set to play on awake starts its clip each time it is enabled.
        void OnEnable() { if (m_PlayOnAwake && m_Clip != null) Play(); }
        void OnDisable() => playing = false;
    }
}

namespace UnityEngine.Audio
{
    // Art placeholder (a mixer output the sources point at).
    public class AudioMixerGroup : Object { }
}
