// Stand-in for the DOTween plug-in (DG.Tweening): tweens, tweeners and sequences, and how they play.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
    /// <summary>
    /// Only five eases exist in this stub, and all play linearly; DOTween has many more and applies
    /// each curve.
    /// </summary>
    public enum Ease { Linear, OutElastic, OutBack, InOutCirc, OutBounce }
    public enum LoopType { Restart, Yoyo }
    /// <summary>
    /// DOTween's RotateMode also has FastBeyond360, WorldAxisAdd and LocalAxisAdd; this stub has
    /// only Fast.
    /// </summary>
    public enum RotateMode { Fast }

    // Plays `loops` cycles (-1: forever) of `duration` seconds after `delay`; every curve is linear.
    public abstract class Tween
    {
        internal float duration, delay, played, local;
        internal int loops = 1, cycle;
        internal LoopType loopType;
        internal bool alive = true, started;
        internal TweenCallback onComplete, onUpdate;

        internal virtual bool Gone() => false;
        internal virtual void Startup() { }
        internal virtual void NewCycle() { }
        internal abstract void Apply(int cycle, float local);
        internal virtual void Rewind() { played = local = 0; cycle = 0; NewCycle(); }

        // Plays dt more seconds (past the delay); true once the last cycle has ended on its end value.
        internal bool Goto(float dt)
        {
            if (!started) { started = true; Startup(); }
            played += dt;
            bool done = false;
            while (true)
            {
                float room = duration - local;
                if (dt < room - 1e-5f) { local += dt; Apply(cycle, local); break; }
                dt = Math.Max(0, dt - room); local = duration; Apply(cycle, local);
                if (loops >= 0 && cycle + 1 >= loops) { done = true; break; }
                cycle++; local = 0; NewCycle();
                if (duration <= 0) break;
            }
            onUpdate?.Invoke();
            return done;
        }
    }

    // Moves one value from the one read at its start to the end value.
    public class Tweener : Tween
    {
        internal UnityEngine.Object target;
        Action startup;
        Action<float> apply;

        internal override bool Gone() => (object)target != null && target == null;
        internal override void Startup() => startup();
        internal override void Apply(int cycle, float local)
        {
            float t = duration > 0 ? local / duration : 1;
            apply(loopType == LoopType.Yoyo && cycle % 2 == 1 ? 1 - t : t);
        }

        internal static Tweener Make<T>(UnityEngine.Object target, Func<T> get, Action<T> set, T end, float duration, Func<T, T, float, T> lerp)
        {
            T start = default;
            var tw = new Tweener { target = target, duration = duration };
            tw.startup = () => start = get();
            tw.apply = t => set(t >= 1 ? end : t <= 0 ? start : lerp(start, end, t));
            DOTween.Add(tw);
            return tw;
        }
    }

    // Plays nested tweens and callbacks at their times; its loops always restart.
    public class Sequence : Tween
    {
        class Entry { public float at; public Tween tween; public TweenCallback callback; public bool done; }
        readonly List<Entry> entries = new List<Entry>();

        void Add(float at, Tween tween, TweenCallback callback)
        {
            int i = entries.FindIndex(e => e.at > at);
            entries.Insert(i < 0 ? entries.Count : i, new Entry { at = at, tween = tween, callback = callback });
        }

        public Sequence Insert(float atPosition, Tween t)
        {
            DOTween.tweens.Remove(t);
            t.delay = 0;
            if (t.loops < 0) t.loops = 1;
            Add(atPosition, t, null);
            duration = Math.Max(duration, atPosition + t.duration * t.loops);
            return this;
        }
        public Sequence Append(Tween t) => Insert(duration, t);
        public Sequence AppendInterval(float interval) { duration += interval; return this; }
        public Sequence AppendCallback(TweenCallback callback) { Add(duration, null, callback); return this; }

        internal override bool Gone() => entries.Exists(e => e.tween != null && e.tween.Gone());
        internal override void NewCycle()
        {
            foreach (var e in entries) { e.done = false; e.tween?.Rewind(); }
        }
        internal override void Apply(int cycle, float local)
        {
            for (int i = 0; i < entries.Count && alive && entries[i].at <= local; i++)
            {
                var e = entries[i];
                if (e.done) continue;
                if (e.callback != null) { e.done = true; e.callback(); }
                else if (e.tween.alive && e.tween.Goto(local - e.at - e.tween.played)) { e.done = true; e.tween.onComplete?.Invoke(); }
            }
        }
    }
}
