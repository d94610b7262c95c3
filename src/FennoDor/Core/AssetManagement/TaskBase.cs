/*
 * Abstract contract for a download task that DownloadManager queues and drives: start, per-pump
 * work, state, source and target paths, byte counters, timing and a finish event that holds each
 * handler at most once.
 */
using System;
using FennoDor.Core.Utils;

namespace FennoDor.Core.AssetManagement
{
    public abstract class TaskBase
    {
        protected EventHandler _taskFinishedEvent;

        #region Methods
        public abstract bool Start();

        public abstract bool Pump();

        public abstract bool IsDone();

        public abstract DownloadTaskStates TaskState { get; set; }

        public abstract string SourceURI { get; set; }

        public abstract string TargetURI { get; set; }

        public abstract bool IsThreaded { get; }

        public abstract long BytesDownloaded { get; set; }

        public abstract long TotalBytesToReceive { get; set; }

        public abstract float ProgressPercentage { get; set; }

        public abstract float GetElapsedTime();

        public abstract float GetDownloadSpeed();

        public abstract void OnTaskFinished();

        /// <summary>
        /// Subclasses without their own id report the empty GUID constant.
        /// </summary>
        public virtual string GetGUID()
        {
            return StringExtensions.EmptyGUID;
        }
        #endregion Methods

        #region Events
        public event EventHandler TaskFinishedEvent
        {
            add
            {
                // Removing first means a handler added twice is called once per finish.
                _taskFinishedEvent -= value;
                _taskFinishedEvent += value;
            }

            remove
            {
                _taskFinishedEvent -= value;
            }
        }
        #endregion Events
    }
}
