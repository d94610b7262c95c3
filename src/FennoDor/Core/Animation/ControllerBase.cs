using System;
using UnityEngine;

namespace FennoDor.Core.Animation
{
    /// <summary>
    /// Plays named animations on the Animator of its GameObject and reports when one starts,
    /// completes (on each lap when looping) and fires a clip event.
    /// </summary>
    public class ControllerBase : MonoBehaviour
    {
        /// <summary>
        /// Raised with the animation's name when it starts playing.
        /// </summary>
        public event Action<string> OnAnimationStarted;

        /// <summary>
        /// Raised with the animation's name when it reaches its end time, once per lap when
        /// looping.
        /// </summary>
        public event Action<string> OnAnimationCompleted;

        /// <summary>
        /// Raised with the playing animation's name and the event's name when a clip event fires.
        /// </summary>
        public event Action<string, string> OnAnimationEvent;

        private Animator _animator;
        private string _playingName;
        private bool _isPlaying;
        private bool _isLooping;
        private bool _isPaused;
        private float _startTime;
        private float _endTime;
        private float _clipLength;
        private double _trackTime;

        /// <summary>
        /// Seconds into the playing animation.
        /// </summary>
        public float TrackTime
        {
            get { return (float)_trackTime; }
        }

        private Animator Animator
        {
            get
            {
                if (_animator == null)
                {
                    _animator = GetComponent<Animator>();
                }

                return _animator;
            }
        }

        /// <summary>
        /// Plays the animation called name from startTime seconds. It completes at endTime
        /// seconds, or at the end of the clip when endTime is -1; when looping it then goes back
        /// to startTime.
        /// </summary>
        public void Play(string name, bool loop = false, float startTime = 0f, float endTime = -1f)
        {
            _playingName = name;
            _isLooping = loop;
            _startTime = startTime;
            _trackTime = startTime;
            _isPlaying = true;
            _isPaused = false;

            Animator animator = Animator;
            if (animator != null)
            {
                animator.speed = 1f;
                animator.Play(name, -1, 0f);
                _clipLength = animator.GetCurrentAnimatorStateInfo(0).length;
                if (startTime > 0f && _clipLength > 0f)
                {
                    animator.Play(name, -1, startTime / _clipLength);
                }
            }
            else
            {
                _clipLength = 0f;
            }

            _endTime = endTime < 0f ? _clipLength : endTime;
            OnAnimationStarted?.Invoke(name);
        }

        /// <summary>
        /// Stops the animation called name, or whatever plays when name is empty, holding its
        /// current frame. No completion is raised.
        /// </summary>
        public void Stop(string name)
        {
            if (!string.IsNullOrEmpty(name) && name != _playingName)
            {
                return;
            }

            _isPlaying = false;
            if (Animator != null)
            {
                Animator.speed = 0f;
            }
        }

        /// <summary>
        /// Holds (true) or resumes (false) the playing animation and its track time.
        /// </summary>
        public void Pause(bool pause)
        {
            _isPaused = pause;
            if (Animator != null)
            {
                Animator.speed = pause ? 0f : 1f;
            }
        }

        /// <summary>
        /// Called by the engine for a clip's animation event; raises OnAnimationEvent with the
        /// playing animation's name.
        /// </summary>
        public void OnEvent(string eventName)
        {
            OnAnimationEvent?.Invoke(_playingName, eventName);
        }

        private void Update()
        {
            if (!_isPlaying || _isPaused)
            {
                return;
            }

            _trackTime += Time.deltaTime;
            if (_trackTime < _endTime)
            {
                return;
            }

            string name = _playingName;
            if (_isLooping)
            {
                float lap = _endTime - _startTime;
                _trackTime = lap > 0f ? _trackTime - lap : _startTime;
                if (Animator != null && _clipLength > 0f)
                {
                    Animator.Play(name, -1, TrackTime / _clipLength);
                }
            }
            else
            {
                _trackTime = _endTime;
                _isPlaying = false;
            }

            OnAnimationCompleted?.Invoke(name);
        }
    }
}
