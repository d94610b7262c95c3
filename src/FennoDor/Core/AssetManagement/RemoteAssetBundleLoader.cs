/*
 * Downloads one asset bundle, named by a relative path, from the platform's remote asset address
 * into the persistent data folder and reports the outcome. Start builds both paths from the
 * lower-cased name, creates the target folder and hands an AssetDownloadTask to the shared
 * DownloadManager, and Progress and IsDone then read that task. When the task finishes, OnFinished
 * deletes the target file on failure and passes true or false to OnCompleted. Load and GetBundle
 * ask the AssetBundleManager singleton for the bundle under the name as given.
 */
using System;
using System.IO;
using FennoDor.Core.Common;
using FennoDor.Core.Utils;
using UnityEngine;
using Utils;
using Object = UnityEngine.Object;

namespace FennoDor.Core.AssetManagement
{
    
    /// <summary>
    /// A helper class to load asset from Remote Server
    /// </summary>
    public class RemoteAssetBundleLoader
    {
        /// <summary>
        /// This callback receives true after a successful download and false after a failure, abort
        /// or timeout.
        /// </summary>
        public Action<bool> OnCompleted;
        private string _assetbundleName;

        /// <summary>
        /// The message stays null until a failed, aborted or timed-out download sets it, and a
        /// later success leaves any earlier message in place.
        /// </summary>
        public string ErrorMessage { get; private set; }
        public RemoteAssetBundleLoader(string assetbundleName )
        {
            _assetbundleName = assetbundleName;
        }

        public void Start()
        {
            StartDownloadAsset();
        }

        /// <summary>
        /// 开始下载 assetbundle 文件, 而后, 存在下载目录
        /// </summary>
        public void StartDownloadAsset()
        {
            // The name is lower-cased for both the remote and the local path, so a name such as
            // UI/Menu maps to ui/menu on both sides.
            var remoteURI = Path.Combine(PlatformUtility.GetRemoteAssetURIWithPlatformAndVesion(), _assetbundleName.ToLower());
            var localURI = Path.Combine(PlatformUtility.GetFullPersistentDataPath(false), _assetbundleName.ToLower());

            // 资源是零散的 只放入下载目录即可

            Debug.Log("[RemoteAssetBundleLoader] start load:" + remoteURI);
            Debug.Log("[RemoteAssetBundleLoader] save to:" + localURI);
            // The name may contain sub-folders, so the folder part of the local path is created
            // first; for ui/menu, that is the persistent folder plus ui.
            var dir = Path.GetDirectoryName(localURI);

            if (!Directory.Exists(dir))
            {
                Debug.Log("create dir:" + dir);
                Directory.CreateDirectory(dir);
            }

            //创建下载task
            _curTask = new AssetDownloadTask(remoteURI, localURI, true, 1);

            //download complete event.
            _curTask.TaskFinishedEvent += OnFinished;

            //add downloading task to download manager
            DownloadManager.GetInstance().AddTask(_curTask);
        }

        /// <summary>
        /// The task stays null until Start runs, and each later Start replaces it with a new task.
        /// </summary>
        private AssetDownloadTask _curTask;

        /// <summary>
        /// 当前下载进度
        /// </summary>
        public float Progress
        {
            get
            {
                // Before Start there is no task, so Progress reads 0 and IsDone reads false.
                if(_curTask == null)
                {
                    return 0f;
                }

                return _curTask.ProgressPercentage;
            }
        }

        public bool IsDone
        {
            get
            {
                if(_curTask == null)
                    return false;

                return _curTask.IsDone();
            }
        }

        private void OnFinished(object sender, EventArgs e)
        {
            // Only AssetDownloadTask senders are handled; any other sender is logged and no result
            // is reported, so OnCompleted does not fire for it.
            var task = sender as AssetDownloadTask;
            if(task == null)
            {
                Debug.LogError("[RemoteAssetBundleLoader] Invalid download task object");
                return;
            }

            

            // Failed, Aborted and Timeout count as failure, and every other final state falls
            // through to success.
            if (task.TaskState == DownloadTaskStates.Failed ||
                task.TaskState == DownloadTaskStates.Aborted ||
				task.TaskState == DownloadTaskStates.Timeout)
            {
                // An abort is logged as an error and the other two only as a warning. Both
                // branches remove whatever was written at the target before reporting false.
                if (task.TaskState == DownloadTaskStates.Aborted)
                {
                    Debug.LogError("[RemoteAssetBundleLoader] Downloading file has been aborted. Why?");
                    ErrorMessage = "Downloading file has been aborted.";

                    //Delete the wrong file
                    if (File.Exists(task.TargetURI))
                    {
                        Debug.Log("Delete wrong file");
                        File.Delete(task.TargetURI);
                    }
					OnDownloaded(false);
                }
                else
                {
                    Debug.LogWarning("[RemoteAssetBundleLoader] Downlading file failed. ");

                    ErrorMessage = "Downlading file failed.";

                    //Delete the wrong file
                    if (File.Exists(task.TargetURI))
                    {
                        Debug.Log("Delete wrong file");
                        File.Delete(task.TargetURI);
                    }
                    OnDownloaded(false);
                }
                return;
            }


            OnDownloaded(true);
        }

        /// <summary>
        /// Reports the download result. The finished task is kept, so IsDone and Progress go on
        /// reading its end state.
        /// </summary>
        public void OnDownloaded(bool success)
        {
            OnCompleted.SafeInvoke(success);
        }

        /// <summary>
        /// 同步加载
        /// </summary>
        public void Load<T>(string assetName)
            where T : UnityEngine.Object
        {
            // The lookup uses the name passed to the constructor, without the lower-casing applied
            // to the download paths, and the loaded asset is not handed back to the caller.
            Singleton<AssetBundleManager>.Instance.LoadAssetSync<T>(_assetbundleName,assetName);
        }
        
        public AssetBundle GetBundle() {
            // After logging, this returns null when the manager yields no bundle for this name;
            // otherwise it returns the wrapped AssetBundle.
            var bundle = Singleton<AssetBundleManager>.Instance.LoadAssetBundleSync(_assetbundleName);
            if(bundle == null)
            {
                Debug.LogError("[RemoteAssetbundleLoader] loadedAssetBundle ==null:" + _assetbundleName);
                return null;
            }
            return bundle.AssetBundle;

        }
    }
}
