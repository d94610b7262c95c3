/*
 * Gives a unit a child animation controller and routes the controller's start, complete and custom
 * events to at most one handler per animation name. Each event reaches that handler as an
 * event-name string. Play starts an animation and can register the handler first. PlayAndPause
 * registers a completion handler that pauses the controller on the last frame and saves its track
 * time. Reading PauseTrackTime afterwards hands that time out and resumes the controller.
 */
using System;
using UnityEngine;
using Utils;
using FennoDor.Core.Animation;


namespace FennoDor.Core.Unit
{
    public class AnimationUnit : UnitBase
    {
        #region MyRegion

        /// <summary>
        /// 完成事件
        /// </summary>
        protected const string CompleteEventString = "complete";

        /// <summary>
        /// 开始事件
        /// </summary>
        protected const string StartEventString = "start";
        #endregion

        #region properties and fields
        /// <summary>
        /// 当前动作名称
        /// </summary>
        protected string CurTrigger { get; private set; }

        /// <summary>
        /// 动作控制器
        /// </summary>
        private ControllerBase _animationController;

        /// <summary>
        /// 动作事件集合
        /// </summary>
        private System.Collections.Generic.Dictionary<string, System.Action<string>> _animationEventDictionary;

        protected ControllerBase AnimationController
        {
            get { return _animationController; }
        }

        /// <summary>
        /// 动画暂停的时间
        /// </summary>
        private float _pauseTrackTime;

        /// <summary>
        /// 获取动画暂停时间
        /// </summary>
        public float PauseTrackTime
        {
            // The getter has side effects: it returns the saved time, resets it to 0 and unpauses
            // the controller, so a second read returns 0.
            get
            {
                float pauseTrackTime = _pauseTrackTime;
                _pauseTrackTime = 0;
                _animationController.Pause(false);
                return pauseTrackTime;
            }
        }
        #endregion

        #region implementation of unity

        protected override void Awake()
        {
            base.Awake();

            // Takes the first ControllerBase on this object or its children. One must exist, since
            // the subscriptions below dereference it.
            _animationController = GetComponentInChildren<ControllerBase>();

            _animationController.OnAnimationCompleted += OnAnimationCompleteEvent;
            _animationController.OnAnimationStarted += OnAnimationStartEvent;
            _animationController.OnAnimationEvent += OnAnimationEvent;

            _animationEventDictionary = new System.Collections.Generic.Dictionary<string, System.Action<string>>();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            _animationController = null;
            _animationEventDictionary.Clear();
            _animationEventDictionary = null;
        }
        #endregion

        #region private methods

        /// <summary>
        /// Custom events pass their own name through, so a handler sees them alongside "start" and
        /// "complete" and must filter by name.
        /// </summary>
        private void OnAnimationEvent(string animationName, string eventName)
        {
            PostAnimationEvent(animationName, eventName);
        }

        private void OnAnimationStartEvent(string animationName)
        {
            PostAnimationEvent(animationName, StartEventString);
        }

        private void OnAnimationCompleteEvent(string animationName)
        {
            PostAnimationEvent(animationName, CompleteEventString);
        }

        //注册动画事件监听
        private void RegisterAnimationEvent(string animationName, Action<string> eventAction)
        {
            // A name keeps one handler. Registering again replaces the old handler instead of
            // adding to it, and only OnDestroy clears handlers, so a handler stays in effect for
            // later plays of that name until it is replaced.
            if (_animationEventDictionary.ContainsKey(animationName))
            {
                _animationEventDictionary[animationName] = null;
                _animationEventDictionary[animationName] = eventAction;
            }
            else
            {
                _animationEventDictionary.Add(animationName, eventAction);
            }
        }

        //通知动作执行事件
        private void PostAnimationEvent(string animationName, string eventName)
        {
            // Events for animations with no registered handler are dropped.
            if (!_animationEventDictionary.ContainsKey(animationName))
            {
                return;
            }
            _animationEventDictionary[animationName].SafeInvoke(eventName);
        }
        #endregion

        #region protected methods

        protected void Play(string animationName, Action<string> onEventAction, bool isLooping = false,
            float startTime = 0f, float endTime = -1f)
        {
            // An inactive object plays nothing, and the handler is not registered either.
            if (!gameObject.activeSelf)
            {
                return;
            }
            // A null handler leaves any earlier handler for this name in place.
            if (onEventAction != null)
            {
                RegisterAnimationEvent(animationName, onEventAction);
            }
            Play(animationName, isLooping, startTime, endTime);
        }

        //播放动作
        protected void Play(string aniName, bool isLoop = false, float startTime = 0f, float endTime = -1f)
        {
            // Unlike the overload above, this one does not check whether the object is active.
            if (_animationController == null)
            {
                return;
            }
            // Records the last requested name for subclasses.
            CurTrigger = aniName;
            _animationController.Play(aniName, isLoop, startTime, endTime);
        }

        //停止动作
        protected void Stop()
        {
            // Stop passes an empty animation name to the controller.
            _animationController.Stop(string.Empty);
        }

        /// <summary>
        /// 播放动画并保持动画最后一帧
        /// </summary>
        /// <param name="aniName"></param>
        protected void PlayAndPause(string aniName, Action onComplete)
        {
            // Replaces any handler for aniName. When it completes, the controller is paused and
            // its track time is saved for PauseTrackTime.
            RegisterAnimationEvent(aniName, eventName =>
            {
                // Start and custom events are ignored; only completion pauses the controller and
                // calls onComplete.
                if (eventName != CompleteEventString)
                    return;
                PauseEvent();
                onComplete.SafeInvoke();
            });
            Play(aniName);
        }
        #endregion

        //暂停事件
        private void PauseEvent()
        {
            // Pauses first and then reads TrackTime, so the saved time is where the animation
            // stopped.
            _animationController.Pause(true);
            _pauseTrackTime = _animationController.TrackTime;
        }
    }
}
