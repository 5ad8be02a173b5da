// Stand-in for DOTween (DG.Tweening): the tween shortcuts the scripts call (DOFade, DOLocalMoveX/Y,
// DOMove, DORotate, DOScale, DOScaleX, DOTween.ToAlpha), SetEase, SetDelay, OnStart, OnComplete,
// Kill and DOKill. Tweens advance once a frame, after the scripts' Updates, by the frame's scaled
// deltaTime. A tween reads its start value when it starts (its first update after its delay). As in
// DOTween's safe mode, a tween whose target is missing or destroyed, or whose getter/setter throws,
// is dropped quietly. A tween with no SetEase uses DOTween's default ease, OutQuad.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only these seven eases exist here, whereas DOTween's Ease also has Unset and the Sine, Expo,
    /// Circ, Elastic, Back, Bounce and Flash families.
    /// </summary>
    public enum Ease
    {
        Linear,
        OutQuad,
        InCubic,
        OutCubic,
        OutQuart,
        InQuint,
        OutQuint,
    }

    public abstract class Tween
    {
        internal float delay;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onStart;
        internal TweenCallback onComplete;
        internal bool active = true;

        /// <summary>Kills the tween; with complete, it first jumps to its end and calls OnComplete.</summary>
        public void Kill(bool complete = false)
        {
            if (!active) return;
            if (complete && Alive() && Begin()) Finish();
            active = false;
        }

        internal abstract bool Alive();
        internal abstract bool Begin();
        internal abstract void Finish();
        internal abstract bool Tick(float dt);
    }

    public class Tweener : Tween
    {
        internal readonly UnityEngine.Object target;
        readonly bool hasTarget;
        readonly float duration;
        readonly Func<object> read;
        readonly Action<object, float> write;
        object from;
        float elapsed;
        bool started;

        /// <summary>read() gives the start value; write(from, eased) sets the value for the eased time 0..1.</summary>
        internal Tweener(UnityEngine.Object target, bool hasTarget, float duration, Func<object> read, Action<object, float> write)
        {
            this.target = target;
            this.hasTarget = hasTarget;
            this.duration = duration;
            this.read = read;
            this.write = write;
            TweenManager.Add(this);
        }

        internal override bool Alive() { return !hasTarget || target != null; }

        internal override bool Begin()
        {
            if (started) return true;
            started = true;
            try { from = read(); }
            catch (Exception) { active = false; return false; }
            Call(onStart);
            return active;
        }

        internal override void Finish()
        {
            if (!Apply(1f)) return;
            Call(onComplete);
        }

        bool Apply(float t)
        {
            try { write(from, Easing.Evaluate(ease, t)); return true; }
            catch (Exception) { active = false; return false; }
        }

        static void Call(TweenCallback cb)
        {
            if (cb == null) return;
            try { cb(); }
            catch (Exception e) { EngineHost.ReportException(e); }
        }

        /// <summary>One frame; false once the tween is over.</summary>
        internal override bool Tick(float dt)
        {
            if (!active) return false;
            if (!Alive()) { active = false; return false; }
            elapsed += dt;
            if (elapsed < delay) return true;
            if (!Begin()) return false;
            float t = duration <= 0 ? 1f : Mathf.Clamp01((elapsed - delay) / duration);
            if (t >= 1f)
            {
                active = false;
                Finish();
                return false;
            }
            return Apply(t);
        }
    }

    static class TweenManager
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static bool registered;

        internal static void Add(Tween t)
        {
            if (!registered) { registered = true; EngineHost.AddTicker(Update); }
            tweens.Add(t);
        }

        /// <summary>Kills every live tween of the target; the count killed.</summary>
        internal static int Kill(UnityEngine.Object target, bool complete)
        {
            int n = 0;
            foreach (var t in tweens.ToArray())
                if (t.active && t is Tweener && ((Tweener)t).target == target) { t.Kill(complete); n++; }
            return n;
        }

        static void Update()
        {
            float dt = Time.deltaTime;
            foreach (var t in tweens.ToArray())
                if (!t.Tick(dt)) tweens.Remove(t);
        }
    }

    /// <summary>Robert Penner's easing equations, as DOTween uses them, for t in 0..1.</summary>
    static class Easing
    {
        internal static float Evaluate(Ease ease, float t)
        {
            float u = t - 1f;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return u * u * u + 1f;
                case Ease.OutQuart: return 1f - u * u * u * u;
                case Ease.InQuint: return t * t * t * t * t;
                case Ease.OutQuint: return u * u * u * u * u + 1f;
                default: return -t * (t - 2f); // OutQuad
            }
        }
    }

    public static class DOTween
    {
        /// <summary>Tweens the alpha of the Color given by getter/setter to endValue.</summary>
        public static Tweener ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
        {
            return new Tweener(null, false, duration, () => getter().a, (from, t) =>
            {
                var c = getter();
                c.a = Mathf.LerpUnclamped((float)from, endValue, t);
                setter(c);
            });
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.onStart = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class ShortcutExtensions
    {
        public static int DOKill(this Component target, bool complete = false)
        {
            return TweenManager.Kill(target, complete);
        }

        static Tweener Make(UnityEngine.Object target, float duration, Func<object> read, Action<object, float> write)
        {
            return new Tweener(target, true, duration, read, write);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return Make(target, duration, () => target.localPosition.x, (from, t) =>
            {
                var p = target.localPosition;
                p.x = Mathf.LerpUnclamped((float)from, endValue, t);
                target.localPosition = p;
            });
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return Make(target, duration, () => target.localPosition.y, (from, t) =>
            {
                var p = target.localPosition;
                p.y = Mathf.LerpUnclamped((float)from, endValue, t);
                target.localPosition = p;
            });
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return Make(target, duration, () => target.position, (from, t) =>
            {
                target.position = Vector3.Lerp((Vector3)from, endValue, t);
            });
        }

        /// <summary>Rotates to the euler angles endValue (world), by the shortest way on each axis.</summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
        {
            return Make(target, duration, () => target.eulerAngles, (from, t) =>
            {
                var s = (Vector3)from;
                var d = new Vector3(Shortest(endValue.x - s.x), Shortest(endValue.y - s.y), Shortest(endValue.z - s.z));
                target.rotation = t >= 1f ? Quaternion.Euler(endValue) : Quaternion.Euler(s + d * t);
            });
        }

        static float Shortest(float change)
        {
            if (change > 180f) return change - 360f;
            if (change < -180f) return change + 360f;
            return change;
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return Make(target, duration, () => target.localScale, (from, t) =>
            {
                target.localScale = Vector3.Lerp((Vector3)from, new Vector3(endValue, endValue, endValue), t);
            });
        }

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
        {
            return Make(target, duration, () => target.localScale.x, (from, t) =>
            {
                var s = target.localScale;
                s.x = Mathf.LerpUnclamped((float)from, endValue, t);
                target.localScale = s;
            });
        }

        public static Tweener DOFade(this UnityEngine.UI.Graphic target, float endValue, float duration)
        {
            return Make(target, duration, () => target.color.a, (from, t) =>
            {
                var c = target.color;
                c.a = Mathf.LerpUnclamped((float)from, endValue, t);
                target.color = c;
            });
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return Make(target, duration, () => target.alpha, (from, t) =>
            {
                target.alpha = Mathf.LerpUnclamped((float)from, endValue, t);
            });
        }
    }
}
