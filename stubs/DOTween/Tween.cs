// Stand-in for DOTween (DG.Tweening): tweens run on the engine stand-in's clock, ticked from EngineHost.LateTick.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>A running animation. Starts (captures its start value) on its first tick.</summary>
    public abstract class Tween
    {
        internal UnityEngine.Object target;
        internal bool hasTarget;
        internal float duration, elapsed;
        internal bool active = true, playing = true, started, eased = true;
        internal Func<Action<float>> startup;   // captures the start value, returns apply(progress 0..1)
        internal Action<float> apply;

        internal void Start()
        {
            if (started) return;
            started = true;
            apply = startup();
        }

        internal bool TargetGone => hasTarget && target == null;

        /// <summary>Moves the tween on by dt seconds; ends it exactly on its end value.</summary>
        internal void Advance(float dt)
        {
            if (!active || !playing) return;
            if (TargetGone) { Stop(); return; }
            Start();
            elapsed += dt;
            if (elapsed >= duration) { Finish(); return; }
            float t = duration > 0f ? elapsed / duration : 1f;
            apply(eased ? t * (2f - t) : t);   // DOTween's default ease: OutQuad
        }

        internal void Finish()
        {
            if (!active) return;
            if (TargetGone) { Stop(); return; }
            Start();
            elapsed = duration;
            apply(1f);
            Stop();
        }

        internal void Stop()
        {
            active = false;
            playing = false;
            TweenManager.Remove(this);
        }
    }

    /// <summary>A tween of one value of one target.</summary>
    public class Tweener : Tween
    {
        internal Tweener(UnityEngine.Object target, float duration, bool eased, Func<Action<float>> startup)
        {
            this.target = target;
            hasTarget = !ReferenceEquals(target, null);
            this.duration = duration;
            this.eased = eased;
            this.startup = startup;
            TweenManager.Add(this);
        }
    }

    /// <summary>Control calls on tweens; like DOTween's they are safe on null or killed tweens.</summary>
    public static class TweenExtensions
    {
        public static bool IsPlaying(this Tween t) => t != null && t.active && t.playing;

        /// <summary>Jumps to the end value and kills the tween.</summary>
        public static void Complete(this Tween t) { if (t != null && t.active) t.Finish(); }

        public static float ElapsedPercentage(this Tween t, bool includeLoops = true)
        {
            if (t == null) return 0f;
            if (t.duration <= 0f) return t.active ? 0f : 1f;
            return Mathf.Clamp01(t.elapsed / t.duration);
        }
    }

    /// <summary>Keeps the live tweens and ticks them once per frame.</summary>
    internal static class TweenManager
    {
        internal static readonly List<Tween> live = new List<Tween>();

        static TweenManager() { Hook(); }

        // Re-subscribed on every new tween, so a host that clears its events cannot lose the hook.
        static void Hook()
        {
            EngineHost.LateTick -= Tick;
            EngineHost.LateTick += Tick;
            EngineHost.OnReset -= Clear;
            EngineHost.OnReset += Clear;
        }

        internal static void Add(Tween t) { Hook(); live.Add(t); }
        internal static void Remove(Tween t) => live.Remove(t);

        static void Tick()
        {
            foreach (Tween t in live.ToArray())
            {
                // A tween whose setter throws is stopped and logged, so it cannot block the others.
                try { t.Advance(Time.deltaTime); }
                catch (Exception e) { t.Stop(); Debug.LogException(e); }
            }
        }

        internal static void Clear()
        {
            foreach (Tween t in live.ToArray()) { t.active = false; t.playing = false; }
            live.Clear();
            Shake.Reset();
        }
    }
}
