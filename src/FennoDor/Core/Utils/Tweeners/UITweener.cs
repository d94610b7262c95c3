using System;
using UnityEngine;

namespace FennoDor.Core.Utils.Tweeners {
    /// <summary>
    /// Base of the tween components. While enabled it waits delay seconds, then moves a factor
    /// from 0 to 1 over duration seconds, handing it to OnUpdate; at the end it raises
    /// FinishedEvent and disables itself.
    /// </summary>
    public abstract class UITweener : MonoBehaviour {
        /// <summary>
        /// Length of a run in seconds.
        /// </summary>
        public float duration = 1f;

        /// <summary>
        /// Seconds to wait before a run starts moving.
        /// </summary>
        public float delay = 0f;

        /// <summary>
        /// Raised once when a run ends.
        /// </summary>
        public event Action FinishedEvent;

        private double _time;

        /// <summary>
        /// Adds a T to go, or reuses the one there, sets its duration and starts it from the
        /// beginning.
        /// </summary>
        public static T Begin<T>(GameObject go, float duration) where T : UITweener {
            T comp = go.GetComponent<T>();
            if (comp == null) {
                comp = go.AddComponent<T>();
            }

            comp.duration = duration;
            comp._time = 0f;
            comp.enabled = true;
            return comp;
        }

        /// <summary>
        /// Applies the tween at factor (0 at the start, 1 at the end).
        /// </summary>
        public void Sample(float factor, bool isFinished) {
            OnUpdate(factor, isFinished);
        }

        /// <summary>
        /// Rewinds the run and applies the start of the tween.
        /// </summary>
        public void ResetToBeginning() {
            _time = 0f;
            Sample(0f, false);
        }

        /// <summary>
        /// Starts a run from the beginning, waiting delay seconds first.
        /// </summary>
        public void PlayWithDelay() {
            _time = 0f;
            enabled = true;
        }

        /// <summary>
        /// Applies the tween at factor; isFinished is true on the last sample of a run.
        /// </summary>
        protected abstract void OnUpdate(float factor, bool isFinished);

        /// <summary>
        /// Advances the run by the frame time.
        /// </summary>
        private void Update() {
            _time += Time.deltaTime;
            if (_time < delay) {
                return;
            }

            float factor = duration > 0f ? Mathf.Clamp01((float)((_time - delay) / duration)) : 1f;
            bool isFinished = factor >= 1f;
            Sample(factor, isFinished);
            if (isFinished) {
                enabled = false;
                FinishedEvent?.Invoke();
            }
        }
    }
}
