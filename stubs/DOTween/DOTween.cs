// Stand-in for DOTween (DG.Tweening): creates tweens and runs them on each engine frame
// (EngineHost's package update) by Time.deltaTime.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Creates, runs and kills tweens.
    /// </summary>
    public static class DOTween
    {
        private static readonly List<Tween> _running = new List<Tween>();

        static DOTween()
        {
            EngineHost.PackageUpdate += OnFrame;
            EngineHost.Resetting += _running.Clear;
        }

        /// <summary>Tweens a float from its current value to endValue over duration seconds.</summary>
        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            float from = 0f;
            return Add(new Tweener(null, duration, () => from = getter(), p => setter(from + (endValue - from) * p)));
        }

        /// <summary>Creates an empty sequence to which tweens are appended.</summary>
        public static Sequence Sequence()
        {
            return Add(new Sequence());
        }

        /// <summary>
        /// Kills the running tweens with the given target. Tweens inside a sequence are the
        /// sequence's, so only the sequence's own target reaches them.
        /// </summary>
        public static void Kill(object target)
        {
            foreach (Tween t in _running)
            {
                if (ReferenceEquals(t.target, target))
                {
                    t.killed = true;
                }
            }
        }

        internal static T Add<T>(T tween) where T : Tween
        {
            tween.createdFrame = Time.frameCount;
            _running.Add(tween);
            return tween;
        }

        /// <summary>Takes a tween out of the running list, as when a sequence takes it over.</summary>
        internal static void Detach(Tween tween)
        {
            _running.Remove(tween);
        }

        private static void OnFrame()
        {
            float dt = Time.deltaTime;
            foreach (Tween t in _running.ToArray())
            {
                if (t.killed || t.createdFrame >= Time.frameCount)
                {
                    continue;
                }
                try
                {
                    if (t.Step(dt) >= 0f)
                    {
                        t.killed = true;
                    }
                }
                catch (Exception e)
                {
                    t.killed = true;
                    Debug.LogException(e);
                }
            }
            _running.RemoveAll(t => t.killed);
        }
    }
}
