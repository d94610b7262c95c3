using System;
using System.Collections.Generic;
using UnityEngine;


namespace FennoDor.Core.Schedule
{
    /// <summary>
    /// Checks the registered tasks about once per second of Time.time and runs each one whose
    /// IsTimeToRun returns true.
    /// </summary>
    public class ScheduleManager : MonoBehaviour
    {
        private DateTime _firstGameTime;

        private List<ScheduleTask> _taskList;
        private List<ScheduleTask> _clearList;
        public static ScheduleManager Instance { get; private set; }
        // Use this for initialization
        private void Awake()
        {
            // The last instance to wake becomes Instance.
            Instance = this;
            Init(DateTime.Now);
        }

        private float _lastTime = 0;
        private void Update()
        {
            // Tasks with whole-second spans get one check per second, since checks run only after
            // a second has passed since the last pass.
            if (Time.time - _lastTime < 1.0f) return;
            for (int i = 0; i < _taskList.Count; ++i)
            {
                if (_taskList[i].IsTimeToRun(DateTime.Now - _firstGameTime))
                {
                    _taskList[i].Execute();
                    // One-shot tasks are removed after their first run. Removal is deferred to the
                    // second loop so indexes stay valid while iterating.
                    if (!_taskList[i].IsRepeat)
                        _clearList.Add(_taskList[i]);
                }
            }

            for (int i = 0; i < _clearList.Count; ++i)
            {
                _taskList.Remove(_clearList[i]);
            }
            _lastTime = Time.time;
        }

        private void OnDestroy()
        {
            Dispose();
        }

        /// <summary>
        /// TimeSpanTask timing is measured from startTime.
        /// </summary>
        public void Init(DateTime startTime)
        {
            _taskList = new List<ScheduleTask>();
            _clearList = new List<ScheduleTask>();
            _firstGameTime = startTime;
        }

        public void AddTask(ScheduleTask task)
        {
            _taskList.Add(task);
        }

        public void RemoveTask(int id)
        {
            var task = _taskList.Find(i => i.TaskId == id);
            if (task == null)
            {
                return;
            }

            RemoveTask(task);
        }

        /// <summary>
        /// 移除定时任务
        /// </summary>
        /// <param name="task"></param>
        public void RemoveTask(ScheduleTask task)
        {
            _taskList.Remove(task);
        }

        public void Dispose()
        {
            _taskList.Clear();
            _taskList = null;
        }
    }
}
