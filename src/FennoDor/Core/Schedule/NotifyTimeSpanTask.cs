/*
 * Runs on a start-time schedule and passes a stored observer object to its callback. The base is
 * given a null action, and Execute is overridden so only this callback runs, through SafeInvoke.
 */
using System;
using Utils;

namespace FennoDor.Core.Schedule
{
    public class NotifyTimeSpanTask<T> : StartTimeSpanTask
    {
        private readonly T _observer;
        private readonly Action<T> _newActionCallBack;

        public NotifyTimeSpanTask(T obs, DateTime startTime, TimeSpan span, Action<T> actionCallBack,
            bool repeat = true) : base(startTime, span, null, repeat)
        {
            _observer = obs;
            _newActionCallBack = actionCallBack;
        }

        public override void Execute()
        {
            _newActionCallBack.SafeInvoke(_observer);
        }
    }
}
