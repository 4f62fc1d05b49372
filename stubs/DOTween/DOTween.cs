// Stand-in for the DOTween plug-in (DG.Tweening): DOTween's entry points and the kept object that plays the tweens every frame.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();
        static DOTweenComponent runner;

        public static Sequence Sequence()
        {
            var s = new Sequence();
            Add(s);
            return s;
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
            => Tweener.Make(null, () => getter(), x => setter(x), endValue, duration, Lerp);

        internal static float Lerp(float a, float b, float t) => a + (b - a) * t;

        internal static void Add(Tween t)
        {
            if (runner == null) // the first tween, or the host destroyed everything: start afresh
            {
                foreach (var old in tweens) old.alive = false;
                tweens.Clear();
                var go = new GameObject("[DOTween]");
                runner = go.AddComponent<DOTweenComponent>();
                Object.DontDestroyOnLoad(go);
            }
            tweens.Add(t);
        }

        internal static void Tick(float dt)
        {
            foreach (var t in tweens.ToArray())
            {
                if (!t.alive) continue;
                if (t.Gone()) { t.alive = false; continue; } // target destroyed: killed silently (safe mode)
                float step = dt;
                if (t.delay > 0) { t.delay -= dt; if (t.delay > 0) continue; step = -t.delay; t.delay = 0; }
                if (t.Goto(step)) { t.alive = false; t.onComplete?.Invoke(); }
            }
            tweens.RemoveAll(t => !t.alive);
        }
    }

    class DOTweenComponent : MonoBehaviour
    {
        void Update() => DOTween.Tick(Time.deltaTime);
    }
}
