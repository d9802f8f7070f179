// Stand-in for the DOTween library (DG.Tweening): a small working tween engine. Tweens and sequences
// start by themselves and move their values each frame by scaled time, from a runner object that
// survives scene loads; the tweens of a destroyed target end silently.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Only these six eases exist in this stub, while DOTween has many more, such as the InOut
    /// families.
    /// </summary>
    public enum Ease
    {
        Linear,
        InSine,
        OutSine,
        OutQuad,
        InBack,
        OutBack
    }

    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public enum RotateMode
    {
        Fast,
        FastBeyond360,
        LocalAxisAdd
    }

    public enum ScrambleMode
    {
        None
    }

    public delegate void TweenCallback();

    public static class DOTween
    {
        static readonly List<Tween> Active = new List<Tween>();
        static TweenRunner _runner;

        public static Sequence Sequence()
        {
            var sequence = new Sequence();
            Add(sequence);
            return sequence;
        }

        internal static void Add(Tween tween)
        {
            if (_runner == null)
            {
                Active.Clear();
                var go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                _runner = go.AddComponent<TweenRunner>();
            }
            Active.Add(tween);
        }

        internal static void Update(float deltaTime)
        {
            foreach (Tween tween in Active.ToArray())
            {
                if (tween.killed || tween.nested) continue;
                tween.elapsed += deltaTime;
                if (tween.Goto(tween.elapsed - tween.delay)) tween.killed = true;
            }
            Active.RemoveAll(t => t.killed || t.nested);
        }

        /// <summary>Kills the running tweens (not those inside a sequence) of the target; returns how many.</summary>
        internal static int Kill(object target, bool complete)
        {
            int count = 0;
            foreach (Tween tween in Active.ToArray())
            {
                if (!tween.killed && !tween.nested && ReferenceEquals(tween.target, target))
                {
                    tween.Kill(complete);
                    count++;
                }
            }
            return count;
        }

        internal static void Call(TweenCallback callback)
        {
            if (callback == null) return;
            try
            {
                callback();
            }
            catch (Exception e)
            {
                Engine.LogException(e);
            }
        }
    }

    internal sealed class TweenRunner : MonoBehaviour
    {
        void Update()
        {
            DOTween.Update(Time.deltaTime);
        }
    }

    public abstract class Tween
    {
        internal object target;
        internal float duration;
        internal Ease ease = Ease.OutQuad;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal TweenCallback onComplete;
        internal TweenCallback onStart;
        internal float delay;
        internal bool killed;
        internal bool nested;
        internal bool started;
        internal bool completed;
        internal float elapsed;

        internal float FullDuration { get { return loops < 0 ? float.PositiveInfinity : duration * loops; } }

        public void Kill(bool complete = false)
        {
            if (killed) return;
            if (complete && loops >= 0) Goto(FullDuration);
            killed = true;
        }

        /// <summary>Moves to the time since the tween was placed; true once it is complete.</summary>
        internal bool Goto(float time)
        {
            if (killed || completed) return true;
            if (target is UnityEngine.Object obj && obj == null)
            {
                killed = true;
                return true;
            }
            if (time < 0f) return false;
            if (!started)
            {
                started = true;
                Startup();
                DOTween.Call(onStart);
            }
            if (loops >= 0 && time >= FullDuration)
            {
                Render(Math.Max(loops - 1, 0), duration);
                if (!completed)
                {
                    completed = true;
                    DOTween.Call(onComplete);
                }
                return true;
            }
            int loop = duration > 0f ? (int)(time / duration) : 0;
            Render(loop, time - loop * duration);
            return false;
        }

        internal virtual void Startup() { }

        /// <summary>Shows the state at a position inside the given loop.</summary>
        internal abstract void Render(int loop, float position);

        /// <summary>Back to the start, for a sequence that loops.</summary>
        internal abstract void Rewind();
    }

    public abstract class Tweener : Tween
    {
        internal bool isRelative;

        internal abstract void SetFrom();
    }

    public sealed class TweenerCore<T> : Tweener
    {
        readonly Func<T> _getter;
        readonly Action<T> _setter;
        readonly Func<T, T, float, T> _lerp;
        internal T startValue;
        internal T endValue;

        internal TweenerCore(object target, Func<T> getter, Action<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
        {
            this.target = target;
            _getter = getter;
            _setter = setter;
            _lerp = lerp;
            this.endValue = endValue;
            this.duration = duration;
            DOTween.Add(this);
        }

        internal override void Startup()
        {
            startValue = _getter();
            if (isRelative) endValue = Add(startValue, endValue);
        }

        /// <summary>The target takes the end value now and tweens back to the value it had.</summary>
        internal override void SetFrom()
        {
            T current = _getter();
            _setter(endValue);
            endValue = current;
        }

        static T Add(T a, T b)
        {
            object x = a, y = b;
            if (x is float f) return (T)(object)(f + (float)y);
            if (x is Vector2 v2) return (T)(object)(v2 + (Vector2)y);
            return (T)(object)((Vector3)x + (Vector3)y);
        }

        internal override void Render(int loop, float position)
        {
            float ratio = duration > 0f ? position / duration : 1f;
            if (loopType == LoopType.Yoyo && loop % 2 == 1) ratio = 1f - ratio;
            _setter(_lerp(startValue, endValue, Eases.Evaluate(ease, ratio)));
        }

        internal override void Rewind()
        {
            completed = false;
            if (started) Render(0, 0f);
        }
    }

    public sealed class Sequence : Tween
    {
        sealed class Entry
        {
            internal Tween tween;
            internal TweenCallback callback;
            internal float time;
            internal bool fired;
        }

        readonly List<Entry> _entries = new List<Entry>();
        int _renderedLoop;
        float _lastInsertTime;

        internal Sequence()
        {
            ease = Ease.Linear;
        }

        /// <summary>Places the tween at the current end of the sequence.</summary>
        public Sequence Append(Tween tween)
        {
            _lastInsertTime = duration;
            return Join(tween);
        }

        /// <summary>Places the tween at the time of the item placed last.</summary>
        public Sequence Join(Tween tween)
        {
            tween.nested = true;
            _entries.Add(new Entry { tween = tween, time = _lastInsertTime });
            duration = Math.Max(duration, _lastInsertTime + tween.delay + tween.FullDuration);
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            _lastInsertTime = duration;
            duration += interval;
            return this;
        }

        /// <summary>The callback fires when the playhead reaches the current end.</summary>
        public Sequence AppendCallback(TweenCallback callback)
        {
            _entries.Add(new Entry { callback = callback, time = duration });
            return this;
        }

        /// <summary>
        /// A sequence's ease and loopType are never read here, so SetEase and LoopType.Yoyo do
        /// nothing to it and every loop replays forward at linear time; DOTween eases a sequence's
        /// whole timeline and plays its Yoyo loops backwards.
        /// </summary>
        internal override void Render(int loop, float position)
        {
            for (; _renderedLoop < loop; _renderedLoop++)
            {
                Process(duration);
                Rewind();
            }
            Process(position);
        }

        void Process(float position)
        {
            foreach (Entry entry in _entries)
            {
                if (position < entry.time) continue;
                if (entry.tween != null)
                {
                    entry.tween.Goto(position - entry.time - entry.tween.delay);
                }
                else if (!entry.fired)
                {
                    entry.fired = true;
                    DOTween.Call(entry.callback);
                }
            }
        }

        internal override void Rewind()
        {
            completed = false;
            foreach (Entry entry in _entries)
            {
                entry.fired = false;
                if (entry.tween != null) entry.tween.Rewind();
            }
        }
    }

    static class Eases
    {
        const float Overshoot = 1.70158f;

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - (float)Math.Cos(t * Math.PI / 2);
                case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
                case Ease.InBack: return t * t * ((Overshoot + 1f) * t - Overshoot);
                case Ease.OutBack:
                    t -= 1f;
                    return t * t * ((Overshoot + 1f) * t + Overshoot) + 1f;
                default: return -t * (t - 2f);
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        /// <summary>-1 loops for ever, and then OnComplete never fires.</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            // A loops value of 0 is kept here, unlike DOTween, which turns 0 into 1. With 0,
            // FullDuration is 0, so the tween jumps to its end value and completes on its first
            // update past the delay.
            t.loops = loops;
            t.loopType = loopType;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            t.loops = loops;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onStart = action;
            return t;
        }

        /// <summary>The object whose DOKill kills the tween.</summary>
        public static T SetTarget<T>(this T t, object target) where T : Tween
        {
            t.target = target;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        /// <summary>The end value is added to the value that the target has when the tween starts.</summary>
        public static T SetRelative<T>(this T t) where T : Tweener
        {
            t.isRelative = true;
            return t;
        }

        public static T From<T>(this T t) where T : Tweener
        {
            t.SetFrom();
            return t;
        }

        /// <summary>Tweens start by themselves; this only returns the tween.</summary>
        public static T Play<T>(this T t) where T : Tween
        {
            return t;
        }
    }
}
