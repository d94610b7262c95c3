using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Net;
using System.IO;

namespace FennoDor.Core.AssetManagement
{
public class DownloadManager
{
    /// <summary>
    /// Seconds a WWW download may run before it is marked timed out; WebClient downloads do not use
    /// it.
    /// </summary>
    private const float TimeoutDuration = 60f;

    static DownloadManager _instance = null;
    /// <summary>
    /// Static, so cached results outlive Uninit and a later Init. A URI with an entry in the error
    /// table reads as failed even if data is also cached.
    /// </summary>
    private static readonly Dictionary<string, byte[]> UriToDownloadedDataTable = new Dictionary<string, byte[]>();
    private static readonly Dictionary<string, string> UriToErrorMessageTable = new Dictionary<string, string>();

    private readonly List<FennoDor.Core.AssetManagement.TaskBase> _downloadTasks = new List<FennoDor.Core.AssetManagement.TaskBase>();

    # region ImportVariable
    /// <summary>
    /// A negative value removes the limit; zero lets no task start.
    /// </summary>
    public int MaxNumActiveTasks = 5;
    #endregion


	#region Properties
	public bool IsInitialized { get; private set; }

	public float DownloadSpeed { get; private set; }

	public float Progress { get; private set; }
	#endregion Properties


	#region Methods
	public static DownloadManager GetInstance()
	{
		// Null until Init has run, and null again after Uninit.
		return _instance;
	}

	protected DownloadManager()
	{
		IsInitialized = false;
	}

	public static void Init()
    {
        // Repeated calls do nothing, so the certificate callback is registered only once.
        if (_instance == null)
        {
            _instance = new DownloadManager();
            _instance.IsInitialized = true;
            System.Net.ServicePointManager.ServerCertificateValidationCallback += OnServerCertificateValidation;
        }
    }

    static bool OnServerCertificateValidation(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslpolicyerrors)
    {
        // Accepts a server certificate only when no SSL policy error was found.
        return sslpolicyerrors == System.Net.Security.SslPolicyErrors.None;
    }

    public static void Uninit()
    {
        if (_instance == null)
            return;

        // Every queued task, whatever its state, is marked Aborted and raises its finish event
        // before the list is dropped; the static caches are left as they are.
        foreach(var task in _instance._downloadTasks)
        {
            task.TaskState = FennoDor.Core.AssetManagement.DownloadTaskStates.Aborted;
            task.OnTaskFinished();
        }

        _instance._downloadTasks.Clear();
        _instance = null;
        System.Net.ServicePointManager.ServerCertificateValidationCallback -= OnServerCertificateValidation;
    }

    public static void ClearAllDownloadedDataCache()
    {
        if (_instance == null)
            return;

        // Only tasks still in the list are checked, so results of tasks already removed by
        // PumpDownloader stay cached.
        foreach(var task in _instance._downloadTasks)
        {
            if( task.IsDone())
            {
                Debug.Log("Clear Task Data:" + task.SourceURI);
                _instance.ClearDownloadedDataCache(task.SourceURI);
            }
        }
    }


	public void AddTask(FennoDor.Core.AssetManagement.TaskBase downloadTask)
	{
		// Null and already queued tasks are ignored; a new task waits in the list until a pump
		// starts it.
		if (downloadTask == null)
			return;

		if (_downloadTasks.Contains(downloadTask))
			return;

		_downloadTasks.Add(downloadTask);
	}

	public void PumpDownloader()
	{
		// Count number of active tasks, and stop (remove) all finished tasks, so we can early out 
		// this function if the number of active tasks reaches active tasks threshold.
		int numActiveTasks = 0;
		// Walks backwards so removing an entry does not shift the ones still to be visited.
		for (int i = _downloadTasks.Count - 1; i >= 0; --i)
		{
			switch (_downloadTasks[i].TaskState)
			{
			case FennoDor.Core.AssetManagement.DownloadTaskStates.Aborted:
			case FennoDor.Core.AssetManagement.DownloadTaskStates.Failed:
			case FennoDor.Core.AssetManagement.DownloadTaskStates.Timeout:
			case FennoDor.Core.AssetManagement.DownloadTaskStates.Succeeded:
				_downloadTasks.Remove(_downloadTasks[i]);
				break;
			case FennoDor.Core.AssetManagement.DownloadTaskStates.Downloading:
				++numActiveTasks;
				break;
			}
		}


		// Attempt to get tasks started. If it succeeds, increment the number of actively downloading 
		// task; if it fails, leave the status as it.
		for (int i = 0; i < _downloadTasks.Count; ++i)
		{
			// For example, with the limit at 5, three tasks downloading and four idle, two idle
			// tasks start this pump and the other two wait. Tasks whose Start fails stay Idle and
			// are tried again next pump.
			if (MaxNumActiveTasks >= 0 && numActiveTasks >= MaxNumActiveTasks)
				break;
			if (_downloadTasks[i].TaskState != FennoDor.Core.AssetManagement.DownloadTaskStates.Idle)
				continue;

			if (StartDownloadAsync(_downloadTasks[i]))
				++numActiveTasks;
		}

		// Having started some tasks, do threaded pumping work.
		for (int i = 0; i < _downloadTasks.Count; ++i)
		{
			// Called for every remaining task on each pump, whatever its state.
			_downloadTasks[i].Pump();
		}


		// Update progress and download speed.
		float accumulatedBytesProgress = 0.0f;
		// Starts at 0.1 so the division is never by zero when nothing is downloading. Two tasks at
		// 50 of 100 and 25 of 100 bytes give 75 / 200.1, about 0.375; finished tasks were removed
		// above, so the value covers only downloads in progress.
		float accumulatedBytes = 0.1f;
		DownloadSpeed = 0.0f;
		for (int i = 0; i < _downloadTasks.Count; ++i)
		{
			if (_downloadTasks[i].TaskState != FennoDor.Core.AssetManagement.DownloadTaskStates.Downloading)
				continue;

			DownloadSpeed += _downloadTasks[i].GetDownloadSpeed();
			accumulatedBytesProgress += _downloadTasks[i].BytesDownloaded;
			accumulatedBytes += _downloadTasks[i].TotalBytesToReceive;
		}

		Progress = accumulatedBytesProgress / accumulatedBytes;
    }



    public byte[] GetDownloadedAssetData(string sourceURI, out string errorMessage)
    {
        // An error entry wins: errorMessage is set and null is returned. Otherwise errorMessage is
        // null and the result is the cached bytes, or null when none were stored, as for threaded
        // downloads, which go to their target file.
        if (UriToErrorMessageTable.TryGetValue(sourceURI, out errorMessage))
        {
            return null;
        }

        byte[] data = null;
        UriToDownloadedDataTable.TryGetValue(sourceURI, out data);

        return data;
    }



    public void ClearDownloadedDataCache(string sourceURI)
    {
        // Removes the error entry and stops, so a URI with both entries needs a second call to
        // drop its data.
        if (UriToErrorMessageTable.ContainsKey(sourceURI))
        {
            UriToErrorMessageTable.Remove(sourceURI);
            return;
        }

        if (UriToDownloadedDataTable.ContainsKey(sourceURI))
        {
            UriToDownloadedDataTable.Remove(sourceURI);
        }
    }



    // For debug info only.
    public string GetDebugInfo()
	{
		var sb = new StringBuilder();

		sb.Append("Task statuses on current frame: \n");

		int numActiveTasks = 0;
		int numIdleTasks = 0;
		foreach (var task in _downloadTasks)
		{
			switch (task.TaskState)
			{
			case FennoDor.Core.AssetManagement.DownloadTaskStates.Aborted:
				sb.Append(string.Format("\tGUID [{0}] : Aborting.\n", task.GetGUID()));
				break;
			case FennoDor.Core.AssetManagement.DownloadTaskStates.Downloading:
				sb.Append(string.Format("\tGUID [{0}] : Downloading.\n", task.GetGUID()));
				++numActiveTasks;
				break;
			case FennoDor.Core.AssetManagement.DownloadTaskStates.Failed:
				sb.Append(string.Format("\tGUID [{0}] : Failed. \n", task.GetGUID()));
				break;
			case FennoDor.Core.AssetManagement.DownloadTaskStates.Idle:
				sb.Append(string.Format("\tGUID [{0}] : Idling. \n", task.GetGUID()));
				++numIdleTasks;
				break;
			case FennoDor.Core.AssetManagement.DownloadTaskStates.Succeeded:
				sb.Append(string.Format("\tGUID [{0}] : Succeeded. \n", task.GetGUID()));
				break;
			case FennoDor.Core.AssetManagement.DownloadTaskStates.Timeout:
				sb.Append(string.Format("\tGUID [{0}] : Timed out. \n", task.GetGUID()));
				break;
			default:
				break;
			}
		}

		// Waiting counts only Idle tasks; tasks in final states appear in the total but in neither
		// count.
		sb.Append(string.Format("Total tasks = {0}; Active tasks = {1}; Waiting tasks = {2}", _downloadTasks.Count, numActiveTasks, numIdleTasks));
		return sb.ToString();
	}

    /// <summary>
    /// Runs one non-threaded task as a coroutine, polling a WWW request each frame until it is
    /// done, reports an error or passes TimeoutDuration. If Start fails, nothing happens.
    /// </summary>
    public IEnumerator StartDownloadUsingWWW(FennoDor.Core.AssetManagement.TaskBase downloadTask, int version)
    {
        if (downloadTask != null && downloadTask.Start())
        {
            var startTick = DateTime.UtcNow.Ticks;
            var download = new WWW(downloadTask.SourceURI);

            float elapsedSeconds = 0;
            while (download.isDone == false && string.IsNullOrEmpty(download.error) && elapsedSeconds <= TimeoutDuration)
            {
                var elapsedTicks = DateTime.UtcNow.Ticks - startTick;
                // Elapsed time comes from UTC ticks, so it measures wall time, not frame time.
                elapsedSeconds = (float)TimeSpan.FromTicks(elapsedTicks).TotalMilliseconds / 1000f;

                downloadTask.BytesDownloaded = download.bytesDownloaded;
                // One frame at a time, so the timeout and the bytes are checked while it runs.
                yield return null;
            }


            // An error takes precedence over a timeout, and a timeout over success, when deciding
            // the outcome.
            if (string.IsNullOrEmpty(download.error) == false)
            {
                FennoDor.Core.Utils.DebugManager.GetInstance().LogErrorFormat(
                    FennoDor.Core.Utils.OutputCategory.AssetManagement,
                    "Download task \"{0}\" failed. Error = {1}",
                    downloadTask.SourceURI, 
                    download.error);

                // Recorded under the source URI so GetDownloadedAssetData returns this text
                // instead of data.
                UriToErrorMessageTable[downloadTask.SourceURI] = download.error;
                downloadTask.TaskState = FennoDor.Core.AssetManagement.DownloadTaskStates.Failed;
                downloadTask.OnTaskFinished();
            }
            else if (elapsedSeconds > TimeoutDuration)
            {
                FennoDor.Core.Utils.DebugManager.GetInstance().LogErrorFormat(
                    FennoDor.Core.Utils.OutputCategory.AssetManagement,
                    "Download task \"{0}\" timed out", downloadTask.SourceURI);

                UriToErrorMessageTable[downloadTask.SourceURI] = "Timed Out";
                downloadTask.TaskState = FennoDor.Core.AssetManagement.DownloadTaskStates.Timeout;
                downloadTask.OnTaskFinished();
            }
            else
            {
                FennoDor.Core.Utils.DebugManager.GetInstance().LogFormat(
                    FennoDor.Core.Utils.OutputCategory.AssetManagement,
                    "Downloading \"{0}\" successfully finished. ", downloadTask.SourceURI);


                // The bytes stay in memory under the source URI; this path writes nothing to
                // TargetURI.
                UriToDownloadedDataTable[downloadTask.SourceURI] = download.bytes;
                downloadTask.TaskState = FennoDor.Core.AssetManagement.DownloadTaskStates.Succeeded;
                downloadTask.OnTaskFinished();
            }

            download.Dispose();
        }
    }
	#endregion Methods

	#region Helper methods
	bool StartDownloadAsync(FennoDor.Core.AssetManagement.TaskBase downloadTask)
	{
		// When Start fails the task stays as it was, and returning false keeps it out of the
		// active count.
		if (downloadTask.Start())
		{
			// already exists, asset will be replaced.
			if (File.Exists(downloadTask.TargetURI))
			{
			    FennoDor.Core.Utils.DebugManager.GetInstance().LogFormat(
			        FennoDor.Core.Utils.OutputCategory.AssetManagement,
			        "Preious version of \"{0}\" exists. \tIt will be replaced after new data is successfully downloaded by task {1}.",
			        downloadTask.TargetURI, downloadTask.GetGUID());
			}

			if (downloadTask.IsThreaded)
			{
				// The task is passed as user state so both callbacks can find it; the file is
				// written to TargetURI.
				WebClient client = new WebClient();
				client.DownloadFileCompleted += DownloadCompletedCallback;
				client.DownloadProgressChanged += DownloadProgressCallback;
				client.DownloadFileAsync(new Uri(downloadTask.SourceURI), downloadTask.TargetURI, downloadTask);
            }
            else
            {
                // Non-threaded tasks use the WWW coroutine and leave their bytes in the in-memory
                // cache.
                FennoDor.Core.Utils.CoroutineUtility.UtilityStartCoroutine(StartDownloadUsingWWW(downloadTask, 1));
            }

            FennoDor.Core.Utils.DebugManager.GetInstance().LogFormat(
                FennoDor.Core.Utils.OutputCategory.AssetManagement,
                "Connencing download task \"{0}\". \n\tDownloading \"{1}\" ",
                downloadTask.GetGUID(), downloadTask.SourceURI);

			return true;
		}

        FennoDor.Core.Utils.DebugManager.GetInstance().LogWarningFormat(
            FennoDor.Core.Utils.OutputCategory.AssetManagement,
            "Failed to start download task \"{0}\"", downloadTask.GetGUID());
		return false;
	}

	void DownloadProgressCallback(object sender, DownloadProgressChangedEventArgs args)
	{
		// Callbacks whose user state is not a TaskBase are ignored.
		var task = args.UserState as FennoDor.Core.AssetManagement.TaskBase;
		if (task == null)
			return;

		task.BytesDownloaded = args.BytesReceived;
		task.TotalBytesToReceive = args.TotalBytesToReceive;
		task.ProgressPercentage = args.ProgressPercentage;
	}


	void DownloadCompletedCallback(object sender, AsyncCompletedEventArgs args)
	{
		var task = args.UserState as FennoDor.Core.AssetManagement.TaskBase;
		if (task != null)
		{
			// WebException statuses are mapped Timeout to Timeout, RequestCanceled to Aborted and
			// anything else to Failed; other exceptions give Failed.
			if (args.Error != null)
			{
			    FennoDor.Core.Utils.DebugManager.GetInstance().LogWarningFormat(
			        FennoDor.Core.Utils.OutputCategory.AssetManagement,
			        "Task [{0}] Failed to download \"{1}\", Error = \"{2}\"", 
			        task.GetGUID(), task.SourceURI, args.Error.ToString());

				if (args.Error is System.Net.WebException)
				{
					var webException = args.Error as System.Net.WebException;
					switch (webException.Status)
					{
					case System.Net.WebExceptionStatus.Timeout:
						task.TaskState = FennoDor.Core.AssetManagement.DownloadTaskStates.Timeout;
						break;
					case System.Net.WebExceptionStatus.RequestCanceled:
						task.TaskState = FennoDor.Core.AssetManagement.DownloadTaskStates.Aborted;
						break;
					default:
						task.TaskState = FennoDor.Core.AssetManagement.DownloadTaskStates.Failed;
						break;
					}
				}
				else
				{
					task.TaskState = FennoDor.Core.AssetManagement.DownloadTaskStates.Failed;
				}

                // GetDownloadedAssetData later reports this full exception text, while the task's
                // own finish event carries only the state name.
                UriToErrorMessageTable[task.SourceURI] = args.Error.ToString();
				task.OnTaskFinished();
			}
			else
			{
                FennoDor.Core.Utils.DebugManager.GetInstance().LogFormat(
                    FennoDor.Core.Utils.OutputCategory.AssetManagement,
                    "Downloading \"{0}\" successfully finished.",
                    task.SourceURI);

			    Debug.LogFormat("[DownloadManager]Downloading \"{0}\" successfully finished.",
			        task.SourceURI);

                // Success stores no bytes in the cache; the data is in the file at TargetURI.
                task.TaskState = FennoDor.Core.AssetManagement.DownloadTaskStates.Succeeded;
				task.OnTaskFinished();
			}
		}
		// The client of a threaded task is used once, so it is released when its download ends.
		(sender as WebClient)?.Dispose();
	}

	/// <summary>
	/// Handles an in-memory download result with the same state mapping as the file variant, but on
	/// success caches the bytes under the source URI and sets BytesDownloaded to their length.
	/// </summary>
	void DownloadCompletedCallback(object sender, DownloadDataCompletedEventArgs args)
	{
		var task = args.UserState as FennoDor.Core.AssetManagement.TaskBase;
		if (task != null)
		{
			if (args.Error != null)
			{
                FennoDor.Core.Utils.DebugManager.GetInstance().LogWarningFormat(
                    FennoDor.Core.Utils.OutputCategory.AssetManagement,
                    "Task [{0}] Failed to download \"{1}\", Error = \"{2}\"",
                    task.GetGUID(), task.SourceURI, args.Error.ToString());

                if (args.Error is System.Net.WebException)
				{
					var webException = args.Error as System.Net.WebException;
					switch (webException.Status)
					{
					case System.Net.WebExceptionStatus.Timeout:
						task.TaskState = FennoDor.Core.AssetManagement.DownloadTaskStates.Timeout;
						break;
					case System.Net.WebExceptionStatus.RequestCanceled:
						task.TaskState = FennoDor.Core.AssetManagement.DownloadTaskStates.Aborted;
						break;
					default:
						task.TaskState = FennoDor.Core.AssetManagement.DownloadTaskStates.Failed;
						break;
					}
				}
				else
				{
					task.TaskState = FennoDor.Core.AssetManagement.DownloadTaskStates.Failed;
				}

                UriToErrorMessageTable[task.SourceURI] = args.Error.ToString();
				task.OnTaskFinished();
			}
			else
			{
                FennoDor.Core.Utils.DebugManager.GetInstance().LogFormat(
                    FennoDor.Core.Utils.OutputCategory.AssetManagement,
                    "Downloading \"{0}\" successfully finished.",
                    task.SourceURI);

                task.BytesDownloaded = args.Result.Length;

                UriToDownloadedDataTable[task.SourceURI] = args.Result;
                task.TaskState = FennoDor.Core.AssetManagement.DownloadTaskStates.Succeeded;
				task.OnTaskFinished();
			}
		}
	}
	#endregion
}
}
