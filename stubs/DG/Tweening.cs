// Stand-in for DOTween (not DOTween's code): real tweens, run by the engine stand-in's player loop.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate void TweenCallback<in T>(T value);

    public enum Ease { Linear = 1, OutQuad = 6 }
    public enum ScrambleMode { None = 0, Numerals = 4 }

    public abstract class Tween
    {
        internal float duration, elapsed;
        internal bool unscaled, relative, killed, started, inSequence;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete;
        internal UnityEngine.Object target;

        internal abstract void Goto(float time);

        internal float Eased(float p)
        {
            p = Mathf.Clamp01(p);
            return ease == Ease.Linear ? p : 1 - (1 - p) * (1 - p);
        }

        internal void Finish()
        {
            killed = true;
            if (onComplete != null) StandInCall(onComplete);
        }

        internal static void StandInCall(TweenCallback cb)
        {
            try { cb(); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }

    public class Tweener : Tween
    {
        readonly Func<Tweener, Action<float>> begin;
        Action<float> apply;

        internal Tweener(UnityEngine.Object target, float duration, Func<Tweener, Action<float>> begin)
        {
            this.target = target;
            this.duration = duration;
            this.begin = begin;
            DOTween.Add(this);
        }

        internal override void Goto(float time)
        {
            if (!started) { started = true; apply = begin == null ? null : begin(this); }
            elapsed = time;
            if (apply != null) apply(Eased(duration <= 0 ? 1 : time / duration));
        }
    }

    public sealed class Sequence : Tween
    {
        readonly List<KeyValuePair<float, Tween>> items = new List<KeyValuePair<float, Tween>>();

        internal Sequence() { DOTween.Add(this); }

        internal void Add(float at, Tween t)
        {
            t.inSequence = true;
            DOTween.Remove(t);
            items.Add(new KeyValuePair<float, Tween>(at, t));
            duration = Math.Max(duration, at + t.duration);
        }

        internal override void Goto(float time)
        {
            started = true;
            elapsed = time;
            float local = duration <= 0 ? duration : Eased(time / duration) * duration;
            foreach (var item in items)
            {
                Tween t = item.Value;
                if (t.killed || local < item.Key) continue;
                t.Goto(Math.Min(local - item.Key, t.duration));
                if (local - item.Key >= t.duration) t.Finish();
            }
        }
    }

    public static class DOTween
    {
        static readonly List<Tween> active = new List<Tween>();
        internal static void Add(Tween t) { active.Add(t); }
        internal static void Remove(Tween t) { active.Remove(t); }
        public static Sequence Sequence() { return new Sequence(); }

        internal static void KillAllInternal() { active.Clear(); }

        internal static void Tick(float dt, float unscaledDt)
        {
            foreach (var t in active.ToArray())
            {
                if (t.killed || t.inSequence) continue;
                if (!ReferenceEquals(t.target, null) && !t.target) { t.killed = true; continue; }
                float time = Math.Min(t.elapsed + (t.unscaled ? unscaledDt : dt), t.duration);
                t.Goto(time);
                if (time >= t.duration && !t.killed) t.Finish();
            }
            active.RemoveAll(t => t.killed);
        }
    }

    public static class DOVirtual
    {
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            return new Tweener(null, delay, null) { unscaled = ignoreTimeScale, ease = Ease.Linear, onComplete = callback };
        }

        public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate)
        {
            return new Tweener(null, duration, tw => p => onVirtualUpdate(from + (to - from) * p));
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            // The snapping argument is ignored here, so y passes through fractional values; in
            // DOTween, snapping true rounds the animated value to whole numbers.
            return new Tweener(target, duration, tw =>
            {
                float s = target.localPosition.y, e = tw.relative ? s + endValue : endValue;
                return p => { var lp = target.localPosition; lp.y = s + (e - s) * p; target.localPosition = lp; };
            });
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return new Tweener(target, duration, tw =>
            {
                Vector3 s = target.localScale, e = tw.relative ? s + endValue : endValue;
                return p => target.localScale = Vector3.Lerp(s, e, p);
            });
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
        }
    }

    public static class ShortcutExtensions43
    {
        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration)
        {
            return new Tweener(target, duration, tw => { Color s = target.color; return p => target.color = Color.Lerp(s, endValue, p); });
        }
    }

    public static class ShortcutExtensions46
    {
        public static Tweener DOFade(this Text target, float endValue, float duration)
        {
            return new Tweener(target, duration, tw =>
            {
                float s = target.color.a;
                return p => { var c = target.color; c.a = s + (endValue - s) * p; target.color = c; };
            });
        }

        /// <summary>Reveals the text from the left; with Numerals the rest shows random digits.</summary>
        public static Tweener DOText(this Text target, string endValue, float duration, bool richTextEnabled = true, ScrambleMode scrambleMode = ScrambleMode.None, string scrambleChars = null)
        {
            endValue = endValue ?? string.Empty;
            // richTextEnabled is ignored here. The text is cut by character position, so rich-text
            // tags count as characters and can be split mid-reveal, whereas DOTween with that flag
            // true keeps tags whole while it reveals.
            return new Tweener(target, duration, tw => p =>
            {
                if (p >= 1) { target.text = endValue; return; }
                int shown = (int)(endValue.Length * p);
                string rest = string.Empty;
                if (scrambleMode != ScrambleMode.None)
                {
                    const string pool = "0123456789";
                    var chars = new char[endValue.Length - shown];
                    for (int i = 0; i < chars.Length; i++) chars[i] = pool[UnityEngine.Random.Range(0, pool.Length)];
                    rest = new string(chars);
                }
                target.text = endValue.Substring(0, shown) + rest;
            });
        }
    }

    public static class TweenExtensions
    {
        public static void Complete(this Tween t)
        {
            if (t == null || t.killed) return;
            t.Goto(t.duration);
            t.Finish();
        }

        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || t.killed) return;
            if (complete) Complete(t);
            t.killed = true;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static Sequence Append(this Sequence s, Tween t) { s.Add(s.duration, t); return s; }
        public static Sequence Insert(this Sequence s, float atPosition, Tween t) { s.Add(atPosition, t); return s; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetRelative<T>(this T t) where T : Tween { t.relative = true; return t; }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.unscaled = isIndependentUpdate; return t; }
    }
}
