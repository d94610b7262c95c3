/*
 * Runs a supplied callback with two stored arguments plus a completion delegate. The action is
 * complete only after the callback calls that delegate, so the callback can finish its work later,
 * for example after a tween ends.
 */
using Utils;
using FennoDor.Core.GamePatterns.GameAction;

namespace Assets.FennoDor.GameAction
{
    using System;

    /// <summary>
    /// 回调自定义动作
    /// </summary>
    public class CallbackAction<T1, T2> : LinkNodeAction
    {
        private readonly Action<T1, T2, Action> _callbackAction;

        private readonly T1 _param;
        private readonly T2 _param1;

        public CallbackAction(T1 param, T2 param1, Action<T1, T2, Action> callback)
        {
            _callbackAction = callback;
            _param = param;
            _param1 = param1;
        }

        public override void Execute()
        {
            _callbackAction.SafeInvoke(_param, _param1, OnComplete);
        }

        private void OnComplete()
        {
            IsCompleted = true;
        }
    }
}
