// Stand-in for DOTween's shortcut extensions (DG.Tweening DO* calls): each animates its target and ends on its end value.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        // ---- helpers: a tween of a value read by get and written by set ----
        static Tweener Float(UnityEngine.Object target, Func<float> get, Action<float> set, float end, float duration, bool snapping = false) =>
            new Tweener(target, duration, true, () =>
            {
                float s = get();
                return p => { float v = p >= 1f ? end : s + (end - s) * p; set(snapping ? Mathf.Round(v) : v); };
            });

        static Tweener Vec3(UnityEngine.Object target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration, bool snapping) =>
            new Tweener(target, duration, true, () =>
            {
                Vector3 s = get();
                return p => { Vector3 v = p >= 1f ? end : Vector3.LerpUnclamped(s, end, p); set(snapping ? Round(v) : v); };
            });

        static Tweener Vec2(UnityEngine.Object target, Func<Vector2> get, Action<Vector2> set, Vector2 end, float duration, bool snapping) =>
            new Tweener(target, duration, true, () =>
            {
                Vector2 s = get();
                return p => { Vector2 v = p >= 1f ? end : Vector2.LerpUnclamped(s, end, p); set(snapping ? new Vector2(Mathf.Round(v.x), Mathf.Round(v.y)) : v); };
            });

        static Tweener Col(UnityEngine.Object target, Func<Color> get, Action<Color> set, Color end, float duration) =>
            new Tweener(target, duration, true, () =>
            {
                Color s = get();
                return p => set(p >= 1f ? end : Color.LerpUnclamped(s, end, p));
            });

        /// <summary>Tweens only the alpha of a colour, leaving its rgb as it is at each step.</summary>
        static Tweener Alpha(UnityEngine.Object target, Func<Color> get, Action<Color> set, float end, float duration) =>
            Float(target, () => get().a, a => { Color c = get(); c.a = a; set(c); }, end, duration);

        static Vector3 Round(Vector3 v) => new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z));

        // ---- Transform ----
        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration, bool snapping = false) =>
            Vec3(t, () => t.position, v => t.position = v, endValue, duration, snapping);

        public static Tweener DOMoveY(this Transform t, float endValue, float duration, bool snapping = false) =>
            Float(t, () => t.position.y, y => { Vector3 p = t.position; p.y = y; t.position = p; }, endValue, duration, snapping);

        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration, bool snapping = false) =>
            Float(t, () => t.localPosition.y, y => { Vector3 p = t.localPosition; p.y = y; t.localPosition = p; }, endValue, duration, snapping);

        /// <summary>Swings the scale out by punch and back, vibrato half-swings shrinking by elasticity; ends where it began.</summary>
        public static Tweener DOPunchScale(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f) =>
            new Tweener(t, duration, false, () =>
            {
                Vector3 s = t.localScale;
                int n = Math.Max(1, vibrato);
                float e = Mathf.Clamp01(elasticity);
                return p =>
                {
                    if (p >= 1f) { t.localScale = s; return; }
                    int k = (int)(p * n);
                    float amp = k == 0 ? 1f : e * (1f - (float)k / n);
                    t.localScale = s + punch * (amp * (float)Math.Sin(Math.PI * n * p));
                };
            });

        /// <summary>Shakes the scale by random offsets up to strength (fading out); ends where it began.</summary>
        public static Tweener DOShakeScale(this Transform t, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool fadeOut = true) =>
            new Tweener(t, duration, false, () =>
            {
                Vector3 s = t.localScale;
                int n = Math.Max(1, vibrato);
                int seg = -1;
                Vector3 off = Vector3.zero;
                return p =>
                {
                    if (p >= 1f) { t.localScale = s; return; }
                    int k = (int)(p * n);
                    // The randomness argument is ignored in this stub: each offset is drawn evenly
                    // from a cube of half-size strength, whereas DOTween uses randomness to vary
                    // the shake direction.
                    if (k != seg) { seg = k; off = Shake.Offset(strength); }
                    t.localScale = s + off * (fadeOut ? 1f - p : 1f);
                };
            });

        // ---- RectTransform ----
        public static Tweener DOAnchorPos(this RectTransform t, Vector2 endValue, float duration, bool snapping = false) =>
            Vec2(t, () => t.anchoredPosition, v => t.anchoredPosition = v, endValue, duration, snapping);

        public static Tweener DOSizeDelta(this RectTransform t, Vector2 endValue, float duration, bool snapping = false) =>
            Vec2(t, () => t.sizeDelta, v => t.sizeDelta = v, endValue, duration, snapping);

        // ---- UI ----
        public static Tweener DOFade(this Graphic g, float endValue, float duration) =>
            Alpha(g, () => g.color, c => g.color = c, endValue, duration);

        public static Tweener DOColor(this Graphic g, Color endValue, float duration) =>
            Col(g, () => g.color, c => g.color = c, endValue, duration);

        public static Tweener DOFade(this CanvasGroup g, float endValue, float duration) =>
            Float(g, () => g.alpha, a => g.alpha = a, endValue, duration);

        public static Tweener DOValue(this Slider s, float endValue, float duration, bool snapping = false) =>
            Float(s, () => s.value, v => s.value = v, endValue, duration, snapping);

        // ---- renderers, materials, sound ----
        public static Tweener DOColor(this Material m, Color endValue, float duration) =>
            Col(m, () => m.color, c => m.color = c, endValue, duration);

        public static Tweener DOColor(this SpriteRenderer r, Color endValue, float duration) =>
            Col(r, () => r.color, c => r.color = c, endValue, duration);

        public static Tweener DOFade(this AudioSource a, float endValue, float duration) =>
            Float(a, () => a.volume, v => a.volume = v, endValue, duration);
    }

    /// <summary>Random shake offsets from a private generator, so the game's UnityEngine.Random sequence is untouched.</summary>
    internal static class Shake
    {
        /// <summary>
        /// A fixed seed of 1 gives the same offsets on every run, and Reset restarts them from the
        /// first, unlike DOTween's shakes, which vary from run to run.
        /// </summary>
        static System.Random rnd = new System.Random(1);
        internal static void Reset() => rnd = new System.Random(1);
        internal static Vector3 Offset(float strength)
        {
            Vector3 v = new Vector3((float)rnd.NextDouble() * 2f - 1f, (float)rnd.NextDouble() * 2f - 1f, (float)rnd.NextDouble() * 2f - 1f);
            return v * strength;
        }
    }
}
