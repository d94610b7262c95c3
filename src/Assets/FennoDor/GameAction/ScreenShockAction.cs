/*
 * Shakes a camera's position through DOTween for the given duration and strength, and reports
 * complete from the tween's OnComplete callback. Execute clears the flag before starting, so the
 * same action can be run again.
 */
using DG.Tweening;
using UnityEngine;
using FennoDor.Core.GamePatterns.GameAction;

namespace Assets.FennoDor.GameAction
{
    /// <summary>
    /// 屏幕震动动作
    /// </summary>
    public class ScreenShockAction : ActionBase
    {
        private readonly float _duration;
        private readonly float _strength;
        private readonly Camera _camera;
        private bool _isComplete;

        public ScreenShockAction(Camera cam, float duration, float strength)
        {
            _camera = cam;
            _duration = duration;
            _strength = strength;
        }

        public override bool IsComplete()
        {
            return _isComplete;
        }

        public override void Execute()
        {
            _isComplete = false;
            _camera.DOShakePosition(_duration, _strength).OnComplete(() => { _isComplete = true; });
        }
    }
}
