// Small working replacement of DOTween's Tween, Tweener and their frame runner (third-party asset).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public abstract class Tween
    {
        internal object target;
        internal float duration, delay, delayLeft, position;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease;
        internal AnimationCurve easeCurve;
        internal bool unscaled, autoKill = true, active = true, playing = true, started, backwards, completed;
        internal TweenCallback onStart, onPlay, onUpdate, onComplete;
        internal Action startup;
        internal Action<float> apply;

        internal Tween(float duration, object target, Action startup, Action<float> apply)
        {
            this.duration = duration;
            this.target = target;
            this.startup = startup;
            this.apply = apply;
            TweenManager.Add(this);
        }

        internal float FullDuration
        {
            get { return loops < 0 ? float.PositiveInfinity : duration * loops; }
        }

        internal void Update()
        {
            if (!playing)
                return;
            // A destroyed target ends its tweens silently, as DOTween's safe mode does.
            if (target is UnityEngine.Object o && o == null)
            {
                active = false;
                return;
            }
            float dt = unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
            if (delayLeft > 0)
            {
                delayLeft -= dt;
                if (delayLeft > 0)
                    return;
                dt = -delayLeft;
                delayLeft = 0;
            }
            Begin();
            Goto(position + (backwards ? -dt : dt));
        }

        void Begin()
        {
            if (started)
                return;
            // Start values are read when the tween starts, after its delay.
            started = true;
            if (startup != null) startup();
            if (onStart != null) onStart();
            if (onPlay != null) onPlay();
        }

        internal void Goto(float pos)
        {
            float full = FullDuration;
            position = Mathf.Clamp(pos, 0, full);
            int loop = 0;
            float p = 1;
            if (position >= full)
                loop = loops - 1;
            else if (duration > 0)
            {
                loop = (int)(position / duration);
                p = (position - loop * duration) / duration;
            }
            if (loopType == LoopType.Yoyo && loop % 2 == 1)
                p = 1 - p;
            float e = Evaluate(p);
            if (apply != null) apply(e);
            if (onUpdate != null) onUpdate();
            if (!active)
                return;
            if (!backwards && position >= full)
            {
                completed = true;
                playing = false;
                if (onComplete != null) onComplete();
                if (autoKill)
                    active = false;
            }
            else if (backwards && position <= 0)
                playing = false;
        }

        float Evaluate(float p)
        {
            if (easeCurve != null)
                return easeCurve.Evaluate(p);
            switch (ease)
            {
                case Ease.Linear: return p;
                case Ease.InQuad: return p * p;
                case Ease.OutCubic: return 1 - (1 - p) * (1 - p) * (1 - p);
                case Ease.InOutQuart: return p < 0.5f ? 8 * p * p * p * p : 1 - (float)Math.Pow(2 - 2 * p, 4) / 2;
                case Ease.OutBounce:
                    if (p < 1 / 2.75f) return 7.5625f * p * p;
                    if (p < 2 / 2.75f) { p -= 1.5f / 2.75f; return 7.5625f * p * p + 0.75f; }
                    if (p < 2.5f / 2.75f) { p -= 2.25f / 2.75f; return 7.5625f * p * p + 0.9375f; }
                    p -= 2.625f / 2.75f;
                    return 7.5625f * p * p + 0.984375f;
                default: return 1 - (1 - p) * (1 - p); // OutQuad, DOTween's default ease
            }
        }

        internal void DoKill()
        {
            if (!active)
                return;
            active = false;
            playing = false;
        }

        internal void Rewind()
        {
            if (!started)
            {
                started = true;
                if (startup != null) startup();
            }
            position = 0;
            delayLeft = delay;
            completed = false;
            playing = false;
            if (apply != null) apply(Evaluate(0));
        }

        internal void DoPlay(bool back)
        {
            if (!active)
                return;
            backwards = back;
            if (back)
                completed = false;
            bool wasPlaying = playing;
            playing = back ? position > 0 : !completed;
            if (playing && !wasPlaying && started && onPlay != null)
                onPlay();
        }
    }

    public sealed class Tweener : Tween
    {
        internal float lookAhead = -1;

        internal Tweener(float duration, object target, Action startup, Action<float> apply)
            : base(duration, target, startup, apply)
        {
        }
    }

    internal static class TweenManager
    {
        static readonly List<Tween> tweens = new List<Tween>();

        internal static void Add(Tween t)
        {
            // Re-subscribing each time keeps exactly one subscription; a reset of the engine kills all tweens.
            EngineLoop.OnFrame -= Update;
            EngineLoop.OnFrame += Update;
            EngineLoop.OnReset -= Reset;
            EngineLoop.OnReset += Reset;
            tweens.Add(t);
        }

        static void Update()
        {
            foreach (Tween t in tweens.ToArray())
            {
                if (t.active)
                    t.Update();
            }
            tweens.RemoveAll(t => !t.active);
        }

        static void Reset()
        {
            KillAll();
        }

        internal static int KillAll()
        {
            Tween[] all = tweens.ToArray();
            tweens.Clear();
            foreach (Tween t in all)
                t.DoKill();
            return all.Length;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            t.easeCurve = null;
            return t;
        }

        public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween
        {
            t.easeCurve = animCurve;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (!t.started)
            {
                t.delay = delay;
                t.delayLeft = delay;
            }
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loops = loops == 0 ? 1 : loops;
            t.loopType = loopType;
            return t;
        }

        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t.unscaled = isIndependentUpdate;
            return t;
        }

        public static T SetUpdate<T>(this T t, UpdateType updateType, bool isIndependentUpdate) where T : Tween
        {
            t.unscaled = isIndependentUpdate;
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onStart = action;
            return t;
        }

        public static T OnPlay<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onPlay = action;
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onUpdate = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        /// <summary>Path tweens only: faces the point lookAhead (0..1 of the path) further on.</summary>
        public static Tweener SetLookAt(this Tweener t, float lookAhead)
        {
            t.lookAhead = lookAhead;
            return t;
        }
    }

    public static class TweenExtensions
    {
        // Like DOTween, these accept a null or dead tween and then do nothing.
        public static void Kill(this Tween t, bool complete = false)
        {
            // complete is ignored: the tween only stops where it is, whereas DOTween's Kill(true)
            // first completes the tween.
            if (t != null)
                t.DoKill();
        }

        public static bool IsPlaying(this Tween t)
        {
            return t != null && t.active && t.playing;
        }

        public static float Duration(this Tween t, bool includeLoops)
        {
            // includeLoops is ignored and the length with all loops is returned, infinity for
            // infinite loops; DOTween gives one loop's duration when it is false.
            return t == null ? 0 : t.FullDuration;
        }

        public static float Elapsed(this Tween t, bool includeLoops)
        {
            // includeLoops is ignored and the time over all loops is returned; DOTween gives the
            // time within the current loop when it is false.
            return t == null ? 0 : t.position;
        }
    }
}
