/*
 * Periodic task that is due whenever the passed elapsed time, cut to whole seconds, is a multiple
 * of the span's whole seconds. With a 5 s span, 15.4 s gives 15 % 5 = 0 and runs, while 12.7 s
 * gives 12 and does not.
 */
using System;

namespace FennoDor.Core.Schedule
{
    public class TimeSpanTask : ScheduleTask
    {
        protected TimeSpan Span;

        #region Constructor
        public TimeSpanTask(TimeSpan span, Action actionCallBack, bool repeat = true)
            : base(actionCallBack, repeat)
        {
            Span = span;
        }
        #endregion

        public override bool IsTimeToRun(TimeSpan pastSpan)
        {
            int pastSeconds = (int)pastSpan.TotalSeconds;
            int intervalSeconds = (int)Span.TotalSeconds;
            return pastSeconds % intervalSeconds == 0;
        }
    }
}
