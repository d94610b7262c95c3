/*
 * Counts down a set time frame by frame: Execute arms the timer, each OnUpdate subtracts
 * Time.deltaTime, and reaching zero marks the action complete and disarms the timer. The value -1
 * means not armed, so updates before Execute do nothing; a zero wait completes on the first
 * update.
 */
using UnityEngine;

namespace Assets.FennoDor.GameAction
{
    /// <summary>
    /// 等待动作
    /// </summary>
    public class WaitForSecondsAction : LinkNodeAction
    {
        private readonly float _duration;
        private float _leftScconds = -1;

        public WaitForSecondsAction(float waitSeconds)
        {
            _duration = waitSeconds;
        }

        public override void Execute()
        {
            _leftScconds = _duration;
        }

        public override void OnUpdate()
        {
            if (_leftScconds < 0) {
                return;
            }

            _leftScconds -= Time.deltaTime;
            if (_leftScconds <= 0) {
                IsCompleted = true;
                _leftScconds = -1;
            }
        }
    }
}
