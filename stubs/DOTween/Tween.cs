// Stand-in for DOTween (DG.Tweening): tweens, tweeners and sequences, advanced once per engine
// frame by DOTween.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    /// <summary>Reads the current value of a tweened property.</summary>
    public delegate T DOGetter<out T>();

    /// <summary>Writes a new value to a tweened property.</summary>
    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>Callback raised by a tween.</summary>
    public delegate void TweenCallback();

    /// <summary>Easing curves a tween can use.</summary>
    public enum Ease
    {
        Linear,
        OutQuad
    }

    /// <summary>
    /// Something that runs over time: a tweener or a sequence.
    /// </summary>
    public abstract class Tween
    {
        /// <summary>Called every frame the tween runs, after its value is set.</summary>
        public TweenCallback onUpdate;

        /// <summary>Called once when the tween reaches its end (never when it is killed).</summary>
        public TweenCallback onComplete;

        internal object target;
        internal Ease ease = Ease.Linear;
        internal bool killed;
        internal int createdFrame;

        /// <summary>
        /// Advances the tween by dt seconds. Returns the time left over after it completed, or a
        /// negative number while it is still running.
        /// </summary>
        internal abstract float Step(float dt);

        internal float Finish(float leftover)
        {
            onUpdate?.Invoke();
            if (!killed)
            {
                onComplete?.Invoke();
            }
            return leftover;
        }
    }

    /// <summary>
    /// Moves one value from where it is when the tween starts to an end value.
    /// </summary>
    public class Tweener : Tween
    {
        private readonly float _duration;
        private readonly Action _start;
        private readonly Action<float> _apply;
        private bool _started;
        private float _elapsed;

        internal Tweener(object target, float duration, Action start, Action<float> apply)
        {
            this.target = target;
            _duration = duration;
            _start = start;
            _apply = apply;
        }

        internal override float Step(float dt)
        {
            if (!_started)
            {
                _started = true;
                _start();
            }
            _elapsed += dt;
            if (_elapsed >= _duration)
            {
                _apply(1f);
                return Finish(_elapsed - _duration);
            }
            float t = _elapsed / _duration;
            _apply(ease == Ease.OutQuad ? 1f - (1f - t) * (1f - t) : t);
            onUpdate?.Invoke();
            return -1f;
        }
    }

    /// <summary>
    /// Runs its parts one after another.
    /// </summary>
    public class Sequence : Tween
    {
        private readonly List<Tween> _parts = new List<Tween>();
        private int _index;

        /// <summary>Adds a tween to run after the parts already added.</summary>
        public Sequence Append(Tween t)
        {
            DOTween.Detach(t);
            _parts.Add(t);
            return this;
        }

        /// <summary>Adds a pause of the given seconds after the parts already added.</summary>
        public Sequence AppendInterval(float interval)
        {
            _parts.Add(new Tweener(null, interval, () => { }, p => { }));
            return this;
        }

        internal override float Step(float dt)
        {
            while (_index < _parts.Count)
            {
                float left = _parts[_index].Step(dt);
                if (left < 0f)
                {
                    onUpdate?.Invoke();
                    return -1f;
                }
                dt = left;
                _index++;
            }
            return Finish(dt);
        }
    }
}
