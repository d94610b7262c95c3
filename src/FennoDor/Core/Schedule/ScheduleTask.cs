/*
 * Base of every scheduled task. Each construction takes the next id from a counter shared by all
 * tasks, so the first task gets 1. Subclasses decide IsTimeToRun, Execute invokes the stored
 * callback through SafeInvoke, and IsRepeat tells the caller whether to keep the task after it
 * runs.
 */
using System;
using Utils;

namespace FennoDor.Core.Schedule
{
    public abstract class ScheduleTask
    {
        private static int _instanceId;

        #region props & fields
        protected Action ActionCallBack;

        public int TaskId { get; private set; }

        public bool IsRepeat { get; protected set; }

        #endregion

        #region constructor

        protected ScheduleTask(Action actionCallBack, bool repeat = true)
        {
            TaskId = GenerateTaskId();
            ActionCallBack = actionCallBack;
            IsRepeat = repeat;
        }
        
        protected int GenerateTaskId()
        {
            return ++_instanceId;
        }

        #endregion

        public abstract bool IsTimeToRun(TimeSpan pastSpan);

        public virtual void Execute()
        {
            ActionCallBack.SafeInvoke();
        }
    }
}
