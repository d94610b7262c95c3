/*
 * Periodic task timed from its own start time instead of from the elapsed span passed in.
 */
using System;

namespace FennoDor.Core.Schedule
{
    public class StartTimeSpanTask : TimeSpanTask
    {
        #region field & properties
        protected DateTime SelfStartTime;
        #endregion

        #region constuctor & override

        public StartTimeSpanTask(DateTime startTime, TimeSpan span, Action actionCallBack, bool repeat = true)
            : base(span, actionCallBack, repeat)
        {
            SelfStartTime = startTime;
        }
        
        /// <summary>
        /// The argument is ignored. Whole seconds since SelfStartTime must be a multiple of the
        /// span's whole seconds: 60 s after start with a 30 s span gives 60 % 30 = 0, so the task
        /// runs.
        /// </summary>
        public override bool IsTimeToRun(TimeSpan pastSpan)
        {
            var pt = DateTime.Now - SelfStartTime;
            var pastSeconds = (uint)pt.TotalSeconds;
            var intervalSeconds = (uint)Span.TotalSeconds;
            return pastSeconds % intervalSeconds == 0;
        }
        #endregion

    }
}
