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
            // Tasks with whole-second spans get one check per second: a pass runs once the next
            // whole second of Time.time is reached, so late frames do not push later passes back.
            if (Time.time - _lastTime < 1.0f) return;
            // The pass walks a copy, so a task that adds or removes tasks while it runs shifts
            // nothing; a task removed during the pass is not run.
            foreach (var task in _taskList.ToArray())
            {
                if (_taskList.Contains(task) && task.IsTimeToRun(DateTime.Now - _firstGameTime))
                {
                    task.Execute();
                    // One-shot tasks are removed after their first run, in the second loop.
                    if (!task.IsRepeat)
                        _clearList.Add(task);
                }
            }

            for (int i = 0; i < _clearList.Count; ++i)
            {
                _taskList.Remove(_clearList[i]);
            }
            _lastTime = Mathf.Floor(Time.time);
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
