/*
 * One download job that DownloadManager drives. It holds the source and target paths, a generated
 * GUID and the current state, which the manager and its callbacks move from Idle through
 * Downloading to a final state. Start stamps the time that the elapsed-time and speed figures use,
 * and OnTaskFinished raises the finish event with the GUID. The task itself does no transfer work.
 */
using System;
using UnityEngine;
using FennoDor.Core.Utils;

namespace FennoDor.Core.AssetManagement
{
public class AssetDownloadTask : FennoDor.Core.AssetManagement.TaskBase
{

	#region Constructors


	// Constructor that loads from disk.
	public AssetDownloadTask()
	{
		_guid = StringExtensions.GetGUID();

		_taskState = FennoDor.Core.AssetManagement.DownloadTaskStates.Idle;
            // This task has an empty source, so Start refuses it until SourceURI is set; its
            // target is a GUID-named .dat file under the persistent data path.
            _targetURI = Application.persistentDataPath + "/" + _guid + DefaultExtention;

		// Not threaded, so the manager runs it through the WWW coroutine.
		_isThreaded = false;

		BytesDownloaded = 0;
		TotalBytesToReceive = 1;
	}


	public AssetDownloadTask(string sourceURI, string targetURI, bool isThreaded, long totalBytesToReceive = 1)
	{
		_sourceURI = sourceURI;
		_targetURI = targetURI;
		_guid = StringExtensions.GetGUID();

		_taskState = FennoDor.Core.AssetManagement.DownloadTaskStates.Idle;
		_isThreaded = isThreaded;

		BytesDownloaded = 0;
		TotalBytesToReceive = totalBytesToReceive;
	}


	#endregion Constructors

	#region Methods
	public override string GetGUID()
	{
		return _guid;
	}


	public override FennoDor.Core.AssetManagement.DownloadTaskStates TaskState
	{
		get { return _taskState; }
		set { _taskState = value; }
	}


	public override string SourceURI
	{
		get { return _sourceURI; }
		set { _sourceURI = value; }
	}


	public override string TargetURI
	{
		get { return _targetURI; }
		set { _targetURI = value; }
	}


	public override bool IsThreaded
	{
		get { return _isThreaded; }
	}


	public override long BytesDownloaded { get; set; }


	public override long TotalBytesToReceive { get; set; }


	public override float ProgressPercentage { get; set; }


	public override float GetElapsedTime()
	{
		return (float)TimeSpan.FromTicks(System.DateTime.Now.Ticks - _startTicks).TotalSeconds;
	}


	public override float GetDownloadSpeed()
	{
		var timeElapsed = GetElapsedTime();
		// Guarded against zero elapsed time; for example 3,000,000 bytes after 2 seconds gives
		// 1,500,000 bytes per second.
		return timeElapsed == 0.0f ? 0.0f : BytesDownloaded / timeElapsed;
	}


	/// <summary>
	/// The error message is empty on success and names the final state otherwise. The full
	/// failure text is recorded by DownloadManager under the source URI.
	/// </summary>
	public override void OnTaskFinished()
	{
		var errorMessage = TaskState == FennoDor.Core.AssetManagement.DownloadTaskStates.Succeeded ? string.Empty : TaskState.ToString();
		if (_taskFinishedEvent != null)
		{
			var eventArgs = new TaskEventArgs(_guid, errorMessage);
			_taskFinishedEvent(this, eventArgs);
		}
	}


	public override bool Start()
	{
		// A missing source leaves the state Idle, so the manager calls Start again on each pump.
		if (string.IsNullOrEmpty(_sourceURI))
		{
			DebugManager.GetInstance().LogWarningFormat(OutputCategory.AssetManagement,
				"Invalid source URI. Task ID = \"{0}\"", GetGUID());
			return false;
		}

		// Elapsed time and speed are measured from this moment.
		_startTicks = System.DateTime.Now.Ticks;
		_taskState = FennoDor.Core.AssetManagement.DownloadTaskStates.Downloading;
		return true;
	}


	public override bool Pump()
	{
		// No per-pump work: progress and completion arrive through the manager's callbacks or
		// coroutine.
		return true;
	}


	public override bool IsDone()
	{
		// Succeeded, Failed, Timeout and Aborted are the final states; Idle and Downloading are
		// not.
		return TaskState == FennoDor.Core.AssetManagement.DownloadTaskStates.Succeeded || TaskState == FennoDor.Core.AssetManagement.DownloadTaskStates.Failed || TaskState == FennoDor.Core.AssetManagement.DownloadTaskStates.Timeout || TaskState == FennoDor.Core.AssetManagement.DownloadTaskStates.Aborted;
	}


	#endregion Methods

	#region Events
	// Define a class to hold custom event info
	public class TaskEventArgs : EventArgs
	{
		public TaskEventArgs(string guid, string errorMessage)
		{
			Guid = guid;
			ErrorMessage = errorMessage;
		}

		public string Guid { get; set; }

		public string ErrorMessage { get; set; }
	}
	#endregion Events

	/// <summary>
	/// Fixed at construction and used as the task id in log lines and finish events.
	/// </summary>
	private readonly string _guid;
	private string _targetURI;
	private FennoDor.Core.AssetManagement.DownloadTaskStates _taskState;
	private long _startTicks;
	private readonly bool _isThreaded;
	string _sourceURI = string.Empty;

	const string DefaultExtention = ".dat";
}
}
