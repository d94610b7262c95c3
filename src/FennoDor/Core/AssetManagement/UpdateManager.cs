/*
 * Brings the app's locally stored asset files in line with a remote master definition, a list of
 * asset entries that each carry a version, a timestamp, a hash and a remote flag. The IEnumerator
 * methods yield Unity WWW requests and null frames, so they run as coroutines.
 * LoadSavedMasterDefinition seeds persistent storage from the streaming folder and records a saved
 * definition, and DownloadRemoteMasterDefinition with LoadDownloadedMasterDefinition fetches and
 * parses the remote one. CompareMasterDefinitionAndUpdate reads both and queues a download task
 * per changed or missing non-remote entry, so it needs those loads to have run first.
 * UpdateSavedMasterDefinition then waits on the pending-task dictionary, which the finish
 * callbacks shrink while raising OnProgress or ErrorNeedRestart, and writes the new saved
 * definition.
 */
using System;
using System.IO;
using System.Collections;
using System.Threading;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using FennoDor.Core.Utils;
using FennoDor.Core.AssetManagement;
using Newtonsoft.Json;
using Utils;

namespace FennoDor.Core.AssetManagement
{
    /// <summary>
    /// 资源更新管理器
    /// 负责流资源的更新
    /// </summary>
    public class UpdateManager
    {
        /// <summary>
        /// Static, so this one lock serializes OnDownloadTaskCompleted across every UpdateManager
        /// instance. The callbacks touch the shared task dictionaries, and the tasks are created
        /// with isThreaded set.
        /// </summary>
        private static readonly object CallbackLock = new object();

        /// <summary>
        /// Parsed with long.Parse only when there is no saved definition, so a non-numeric value
        /// throws FormatException there.
        /// </summary>
        private string _clientVersion;
        /// <summary>
        /// Keyed by download source URI; holds only the tasks that have not yet finished.
        /// UpdateSavedMasterDefinition waits until it is empty.
        /// </summary>
        private readonly Dictionary<string, string> _downloadTaskNameDict = new Dictionary<string, string>();
        /// <summary>
        /// Keyed by the same source URI as _downloadTaskNameDict, but finished tasks are never
        /// removed. It keeps the whole batch of the current compare for byte progress and for the
        /// success check in UpdateSavedMasterDefinition. Both dictionaries are cleared at the start
        /// of each compare, and a repeated source URI makes Dictionary.Add throw.
        /// </summary>
        private readonly Dictionary<string, AssetDownloadTask> _downloadTasks = new Dictionary<string, AssetDownloadTask>();

        /// <summary>
        /// Downloaded is parsed from _targetURI, saved is the last applied list read from
        /// _savedURI, and streaming is the list shipped in the streaming assets folder. Any of them
        /// can be null after a failed load.
        /// </summary>
        private MasterDefinitionModel _downloadedMasterDef, _savedMasterDef, _streamingMasterDef;
        /// <summary>
        /// Polled by the DownloadManifest wait loop and set true only in the success branch of the
        /// task's finish callback.
        /// </summary>
        private bool _assetBundleManifestDownloaded;
        /// <summary>
        /// Polled by DownloadRemoteMasterDefinition in the same way as the manifest flag.
        /// </summary>
        private bool _remoteDataDownloaded;
        /// <summary>
        /// Starting true means that when the timestamp check is never reached, as on the
        /// no-saved-definition path, UpdateSavedMasterDefinition adopts the downloaded definition.
        /// </summary>
        private bool _serverHaveNewVersion = true;

        /// <summary>
        /// Remote location of the master definition, downloaded to _targetURI. _savedURI and
        /// _targetURI are plain file paths under persistent storage, while _streamingURI is a WWW
        /// URL into the streaming assets.
        /// </summary>
        private readonly string _sourceURI;
        private readonly string _targetURI;
        private readonly string _savedURI;
        private readonly string _streamingURI;
        /// <summary>
        /// Both names start with '/', because they are appended to the folder paths by string
        /// concatenation and not by Path.Combine.
        /// </summary>
        private const string DefaultTargetURI = "/master_definition.json";
        private const string DefaultSavedURI = "/saved_master_definition.json";

        /// <summary>
        /// Set through UpdateProgress or directly, and read by CurrentState and
        /// DownloadedPercentage.
        /// </summary>
        private AssetUpdateState _state;
        private float _stateProgress = 0f;

		/// <summary>
		/// Only resolves the four paths and stores the version; no file or network access happens
		/// here.
		/// </summary>
		public UpdateManager(string clientVersion)
        {
		    _sourceURI = PlatformUtility.GetFullMasterDefinitionSourceURI();

            _targetURI = PlatformUtility.GetFullPersistentDataPath() + DefaultTargetURI;
            _savedURI = PlatformUtility.GetFullPersistentDataPath() + DefaultSavedURI;
            _streamingURI = PlatformUtility.GetWWWStreamingAssetPath() + DefaultTargetURI;
            _clientVersion = clientVersion;
        }

		/// <summary>
		/// Reflects the last timestamp comparison in CompareMasterDefinitionAndUpdate.
		/// </summary>
		public bool ServerHaveNewVersion { get { return _serverHaveNewVersion; } }

        public float DownloadedPercentage
        {
            get
            {
                // Byte-based progress is used only while downloading; every other state reports a
                // random value between 0.9 and 0.99 instead of a measured one.
                if (CurrentState == AssetUpdateState.DownloadAssets || CurrentState == AssetUpdateState.DownloadManifest)
                {
                    // Download indexed files
                    var downloadList = _downloadTasks.Values;
                    // Sums over every task of the batch, finished ones included, so the ratio
                    // rises toward 1 and does not drop as tasks complete.
                    var alreadyDownloadSize = downloadList.Sum(i => i.BytesDownloaded);
                    var totalSize = downloadList.Sum(i => i.TotalBytesToReceive);

                    // With no tasks, or all sizes zero, this is 0. Example: 30 of 120 bytes gives
                    // 0.25.
                    return totalSize == 0 ? 0f : (float)alreadyDownloadSize / totalSize;
                }
                else
                {
                    // Another stuff
                    return UnityEngine.Random.Range(0.9f,0.99f);
                }
            }
        }

        public AssetUpdateState CurrentState { get { return _state; } }
        /// <summary>
        /// Reads the DownloadManager singleton, so the figure covers all its downloads and not just
        /// this manager's tasks.
        /// </summary>
        public float DownloadSpeed { get { return DownloadManager.GetInstance().DownloadSpeed; } }

        /// <summary>
        /// 下载AssetBundle Manifest文件
        /// 处理过程：DownloaderManager会先下载AssetBundleManifest.gd.数据文件到AssetBundleManifest.gd.persistanceDataPath路径中
        /// </summary>
        /// <returns>The downloading progress.</returns>
        public IEnumerator DownloadManifest()
        {
            // Reset first, so a repeated call waits for its own download instead of returning on
            // the earlier flag.
            _assetBundleManifestDownloaded = false;

            var sourceURI = PlatformUtility.GetFullManifestRemoteURI();
            var targetURI = PlatformUtility.GetFullManifestLocalURI();
            var downloadManifestTask = new AssetDownloadTask(sourceURI, targetURI, true, 1);

		    Debug.Log("[UpdateManager]=======DownloadManifest==========="+sourceURI);
            UpdateProgress(AssetUpdateState.DownloadManifest, 0.0f);

            // Runs when the task finishes. Only DownloadSuccess returning true flips the flag, so
            // after a failure the loop below keeps yielding.
            downloadManifestTask.TaskFinishedEvent += (sender, args) =>
            {
                if (DownloadSuccess(sender, args))
                {
                    UpdateProgress(AssetUpdateState.DownloadManifest, 1.0f);
                    _assetBundleManifestDownloaded = true;
                }
            };

            // This task is in neither dictionary, so it adds nothing to DownloadedPercentage and
            // UpdateSavedMasterDefinition does not wait for it.
            DownloadManager.GetInstance().AddTask(downloadManifestTask);

            // Wait until the manifest file is downloaded completely
            while (!_assetBundleManifestDownloaded)
            {
                // Yields one frame per check.
                yield return null;
            }
        }

        /// <summary>
        /// 从本机内置加载Manifest
        /// 处理过程：先从PersistanceDataPath持久化数据文件目录进行查找，如果找不到则从WWWStreamingAssetData流资源目录进行查找
        /// </summary>
        /// <returns>The downloading progress.</returns>
        private IEnumerator LoadLocalManifest()
        {
            Debug.Log("[UpdateManager]========LoadLocalManifest==========");

            // The persistent manifest path is both the copy destination and the marker that the
            // copy has been made.
            string saveURI = PlatformUtility.GetFullManifestLocalURI();
            Debug.Log("[UpdateManager]========Find PersistanceData folder=========="+saveURI);
            // An existing persistent copy means the copy has already been made, so the streaming
            // manifest is not read again. The newer-streaming branch in LoadSavedMasterDefinition
            // deletes the copy first, so its manifest is copied with its entries.
            if(File.Exists(saveURI))
            {
                //Persistance DataPath中本地资源存在，代表已经执行过一次拷贝，无需继续拷贝
                yield break;
            }

            UpdateProgress(AssetUpdateState.DownloadManifest, 0.0f);
            //如果加载失败，则改为从StreamingAssetData路径中进行加载
            string realURI = PlatformUtility.GetWWWStreamingAssetPath() + Path.AltDirectorySeparatorChar + PlatformUtility.PlatformName;
            Debug.Log("[UpdateManager]========Find In StreamingAssets folder=========="+realURI);
            using WWW www = new WWW(realURI);
            // Suspends the coroutine until the WWW request finishes. The using declaration
            // disposes the request when the method exits, including on yield break.
            yield return www;

            // Cannot find assetbundle manifest in either persistent path or streaming path
            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.LogErrorFormat("[UpdateManager] Failed to load file \"{0}\". Error = \"{1}\"", realURI, www.error);
                // Nothing is written, so a later call finds no persistent copy and tries the
                // streaming folder again.
                yield break;
            }

            //保存到persist目录数据中
            File.WriteAllBytes(saveURI, www.bytes);

            // Reached only after the bytes are written.
            UpdateProgress(AssetUpdateState.DownloadManifest, 1.0f);
        }

        /// <summary>
        /// 从远端下载资源清单Master Definition
        /// </summary>
        /// <returns>The downloading progress.</returns>
        public IEnumerator DownloadRemoteMasterDefinition()
        {
		    Debug.Log("[UpdateManager]======="+"DownloadRemoteMasterDefinition==========="+_sourceURI);
            // The DownloadMaseterDefinition stage reports 0.25 after this download, 0.5 after
            // parsing, 0.75 after the streaming read and 1 at the end of
            // LoadSavedMasterDefinition.
            UpdateProgress(AssetUpdateState.DownloadMaseterDefinition, 0.0f);

            _remoteDataDownloaded = false;
			// Writes over any earlier download at _targetURI, which LoadDownloadedMasterDefinition
			// then reads.
			var downloadMasterDefTask = new AssetDownloadTask(_sourceURI, _targetURI, true, 1);
            downloadMasterDefTask.TaskFinishedEvent += (sender, args) =>
                {
                    if (DownloadSuccess(sender, args))
                    {
                        UpdateProgress(AssetUpdateState.DownloadMaseterDefinition, 0.25f);
                        _remoteDataDownloaded = true;
                    }
                };

            // Like the manifest task, it is not tracked in the task dictionaries.
            DownloadManager.GetInstance().AddTask(downloadMasterDefTask);

            // Wait until the master definition file is downloaded completely
            while (!_remoteDataDownloaded)
            {
                yield return null;
            }
        }

        /// <summary>
        /// 加载已下载的MD
        /// </summary>
        /// <returns>The downloaded master definition.</returns>
        public IEnumerator LoadDownloadedMasterDefinition()
        {
		    Debug.Log("[UpdateManager]======="+"LoadDownloadedMasterDefinition==========="+_targetURI);
            // Cleared first, so a missing or unparsable file leaves null.
            // CompareMasterDefinitionAndUpdate then ends with UpdateComplete and returns false.
            _downloadedMasterDef = null;
			if (!File.Exists(_targetURI))
			{
				Debug.LogErrorFormat("[UpdateManager] Failed to load file \"{0}\". Error = \"{1}\"", _targetURI,"file not exists");
                // Leaves before the progress update, so the stage stays at its previous value.
                yield break;
			}
            
            _downloadedMasterDef = AssetDataModel.DeserializeFromFile<MasterDefinitionModel>(_targetURI);
            if(_downloadedMasterDef != null)
            {
                Debug.Log("[UpdateManager]======"+"RemoteMD:"+_downloadedMasterDef.TimeStamp);
            }

            UpdateProgress(AssetUpdateState.DownloadMaseterDefinition, 0.5f);
        }

        /// <summary>
        /// 加载已保存的MD数据，并检测是否从StreamingAsset文件件进行更新操作
        /// 并继续从Streaming文件夹进行拷贝MD以及Asset Manifest数据文件
        /// </summary>
        /// <returns>The saved master definition.</returns>
        public IEnumerator LoadSavedMasterDefinition()
        {
		    Debug.Log("[UpdateManager]======="+"LoadSavedMasterDefinition==========="+_savedURI);
            // Sets the state directly, which leaves the stage progress unchanged.
            _state = AssetUpdateState.DownloadMaseterDefinition;

            // The streaming definition is read before anything else because both branches below
            // compare against it or copy from it.
            Debug.Log("[UpdateManager]try to load from streaming folder");
            
            //再从Streaming文件夹进行拷贝MD以及Asset Manifest数据文件
            yield return LoadStreamingMasterDefinition();
            
            //判断是否存在SavedMD数据文件
            if (File.Exists(_savedURI))
            {
                Debug.Log("[UpdateManager] Saved MD file is exist");
                
                //如果存在已保存的MD数据
                _savedMasterDef = AssetDataModel.DeserializeFromFile<MasterDefinitionModel>(_savedURI);
                Debug.Log("[UpdateManager]======Old SavedMD:"+_savedMasterDef.TimeStamp+"|"+_savedMasterDef.Version);
                
                
                // Streaming content wins when its version is higher, or when the version is equal
                // and its timestamp is later. Example: streaming 3 against saved 2 copies; 2
                // against 3 keeps the saved data, as does a missing streaming definition.
                if (_streamingMasterDef != null && ( _streamingMasterDef.Version > _savedMasterDef.Version ||
                    (_streamingMasterDef.Version == _savedMasterDef.Version  && _streamingMasterDef.TimeStamp.CompareTo(_savedMasterDef.TimeStamp) > 0)))
                {
                    // The order matters: entries are copied first, then the persistent manifest is
                    // deleted so LoadLocalManifest's existence check does not skip the copy, and
                    // the streaming definition is written as the saved one last.
                    Debug.Log("[UpdateManager] streaming version is new copy");
                    //如果streaming版本更新或者file更新，则执行文件覆盖
                    yield return CopyFileFromStreamingFolder();
                    
                    //资源数据文件也重新拷贝加载
                    File.Delete(PlatformUtility.GetFullManifestLocalURI());
                    yield return LoadLocalManifest();

                    //写入最新的MD数据
                    AssetDataModel.SerializeDataToFile<MasterDefinitionModel>(_streamingMasterDef, _savedURI);
                }
            }
            else
            {
                // This branch does not delete the persistent manifest, so an existing copy is kept
                // by LoadLocalManifest.
                Debug.Log("[UpdateManager] Saved MD file not exist, copy streaming folder assets");
                //如果不存在已保存的MD数据，则copy Streaming文件夹资源覆盖之
                yield return CopyFileFromStreamingFolder();

                //资源数据文件也重新拷贝加载
                yield return LoadLocalManifest();


                //写入最新的MD数据
                AssetDataModel.SerializeDataToFile<MasterDefinitionModel>(_streamingMasterDef, _savedURI);
            }
            
            // Re-read from disk after a possible rewrite, so the in-memory copy always matches the
            // file. With neither a saved nor a streaming definition there is no file, and no saved
            // definition.
            _savedMasterDef = File.Exists(_savedURI) ? AssetDataModel.DeserializeFromFile<MasterDefinitionModel>(_savedURI) : null;
            if(_savedMasterDef != null)
            {
                Debug.Log("[UpdateManager]======Update new Saved MD:"+_savedMasterDef.TimeStamp+"|"+_savedMasterDef.Version);
            }

            // Progress 1 is set on every path through this method, including when no definition
            // exists.
            UpdateProgress(AssetUpdateState.DownloadMaseterDefinition, 1f);
        }

        /// <summary>
        /// 从Streaming文件夹中读取MD数据
        /// </summary>
        /// <returns>The saved master definition.</returns>
        private IEnumerator LoadStreamingMasterDefinition()
        {
             // Reset, so a missing or failed read leaves null, which the callers treat as no
             // bundled content.
             _streamingMasterDef = null;

		    Debug.Log("[UpdateManager]========"+"LoadStreamingMasterDefinition=========="+_streamingURI);
			using WWW www = new WWW(_streamingURI);
            yield return www;

            // 判断前置条件
            if (!string.IsNullOrEmpty(www.error))
            {
                // A missing bundled definition is logged as information and not as an error.
                Debug.Log("[UpdateManager]=====Can't find streamingasset MD file.");
                yield break;
            }

            string jsonData = www.text;
            // Parsed from the response text, unlike the other definitions, which are read from
            // files.
            _streamingMasterDef = AssetDataModel.DeserializeFromJson<MasterDefinitionModel>(jsonData);
            Debug.Log("[UpdateManager]======StreamingMD:"+_streamingMasterDef.TimeStamp);

            // Reached only after a successful read.
            UpdateProgress(AssetUpdateState.DownloadMaseterDefinition, 0.75f);
        }

        /// <summary>
        /// 拷贝Streaming文件夹中的资源到PersistanceData文件夹中，并覆盖更新
        /// </summary>
        /// <returns>The saved master definition.</returns>
        private IEnumerator CopyFileFromStreamingFolder()
        {
            // With no streaming definition there is nothing to copy, and callers carry on.
            if(_streamingMasterDef == null)
            {
                Debug.Log("[UpdateManger] streamingasset folder have no assets.");
                yield break;
            }

            Debug.Log("[UpdateManger] =========CopyFileFromStreamingFolder======================");
			
			//load stream file data 
			string streamingFolder = PlatformUtility.GetWWWStreamingAssetPath();
			string persistanceFolder = PlatformUtility.GetFullPersistentDataPath();

			// Each entry is fetched through WWW one at a time, one request per yield.
			foreach (KeyValuePair<string, RemoteDataEntry> kvp in _streamingMasterDef.DataEntryDict)
			{
                RemoteDataEntry dataEntry = kvp.Value;
                // Remote entries are left out of persistent storage.
                if(dataEntry.IsRemote)
                {
                    Debug.Log("[UpdateManager]remote file not copy:"+ dataEntry.EntryName);
                    continue;
                }

				// Leading spaces and slashes are trimmed so Path.Combine does not treat the
				// subfolder as rooted and drop the folder prefix. Example: LocalSubFolder
				// "/bundles" with EntryName "ui.ab" gives bundles, a separator, then ui.ab.
				string entryPath = Path.Combine(dataEntry.LocalSubFolder.TrimStart(' ', '/', '\\'), dataEntry.EntryName);

				// The streaming root from GetWWWStreamingAssetPath is a URL form, so the source
				// path goes through WWW rather than File.
				string fromPath = Path.Combine(streamingFolder, entryPath);

                using WWW www = new WWW(fromPath);
				yield return www;

				if (!string.IsNullOrEmpty(www.error))
				{
					Debug.LogErrorFormat("[UpdateManager] Failed to load file \"{0}\". Error = \"{1}\"", fromPath,www.error);
					// One failed entry is logged and skipped, and the remaining entries are still
					// copied.
					continue;
				}
				Debug.Log("[UpdateManager]save file to data path:"+entryPath);
			
				// The destination uses the same relative path under the persistent folder.
				string toPath = Path.Combine(persistanceFolder, entryPath);
				// Rejects entry paths that resolve outside persistent storage. Example: a
				// subfolder of "../x" resolves above the folder and is skipped, after its bytes
				// were already fetched.
				if (!IsInsideFolder(toPath, persistanceFolder))
				{
					Debug.LogErrorFormat("[UpdateManager] Entry path \"{0}\" is outside the data folder.", entryPath);
					continue;
				}

				// Create subfolder
				string dirName = Path.GetDirectoryName(toPath);
				// Creates any missing intermediate folders before the write.
				if (!Directory.Exists(dirName))
				{
                    Debug.Log("create dir:"+dirName);              
					Directory.CreateDirectory(dirName);
				}
				File.WriteAllBytes(toPath, www.bytes);
			}
        }

        /// <summary>
        /// 核对本地资源文件的版本
        /// </summary>
        /// <returns>The download process.</returns>
        public bool CompareMasterDefinitionAndUpdate()
        {
		    // Returns false when there is nothing to compare or the versions differ, and true once
		    // tasks are queued or nothing needs updating. Queued tasks run in DownloadManager, and
		    // UpdateSavedMasterDefinition waits for them.
		    Debug.Log("[UpdateManger] =========CompareMasterDefinitionAndUpdate======================");
            //判断下载下来的MD文件是否有效
            if(_downloadedMasterDef == null)
            {
                Debug.Log("[UpdateManger] =========Download MasterDefinition File not exist ,skip update assets======================");
                // OnProgress is raised so listeners see the UpdateComplete state.
                _state = AssetUpdateState.UpdateComplete;
                OnProgress.SafeInvoke();
                return false;
            }
            
            // Both dictionaries are emptied before refilling, so tasks from an earlier call
            // neither count in progress nor hold up UpdateSavedMasterDefinition.
            _downloadTaskNameDict.Clear();
            _downloadTasks.Clear();
            // Set before the version checks, so the mismatch returns below leave the state at
            // CompareAssetVersion.
            _state = AssetUpdateState.CompareAssetVersion;

            // 判断是否已经存在SavedMD，如果不存在，则按下载的MD更新全部非remote资源
            if (_savedMasterDef == null)
            {
                //需要比较Version
                if(_downloadedMasterDef.Version != long.Parse(_clientVersion))
                {
                    // With no saved definition the remote version must equal the client's version
                    // number. Example: client "5" against remote version 6 raises
                    // MustUpdateNewVersion and queues nothing.
                    Debug.Log("[UpdateManger] asset version not match1");
                    Debug.Log(_downloadedMasterDef.Version);
                    Debug.Log(_clientVersion);
                    MustUpdateNewVersion.SafeInvoke();
                    return false;  
                }
      
                // On this first-run path every non-remote entry is queued, whether or not its file
                // already exists locally.
                foreach (KeyValuePair<string, RemoteDataEntry> kvp in _downloadedMasterDef.DataEntryDict)
                {
                    //需要判断是否是remote目录，因为remote目录下的资源不需要从本地进行更新，而是直接以远程模式进行访问
                    if(kvp.Value.IsRemote)
                    {
                        continue;
                    }

                    // 需要更新
					Debug.LogFormat("[UpdateManager] Asset \"{0}\" need update new version.", kvp.Key);

				    string localURI;
				    string remoteURI;

				    // The return values are ignored, so the out values are used as the lookups
				    // left them.
				    _downloadedMasterDef.TryGetFullLocalURI(kvp.Key, out localURI);
				    _downloadedMasterDef.TryGetFullRemoteURI(kvp.Key, out remoteURI);

				    // Entries whose local path falls outside persistent storage are dropped inside
				    // AddTaskToDownloadList and are not waited for.
				    AddTaskToDownloadList(remoteURI, localURI, kvp.Key, true,kvp.Value.SizeInBytes);
                }

                // No changes in master definition file.
                if (_downloadTaskNameDict.Count == 0)
                {
                    Debug.Log("[UpdateManager] There is no changes in the master defintion file.");

                    _state = AssetUpdateState.UpdateComplete;
                }
                else
                {
                    _state = AssetUpdateState.DownloadAssets;

                    // 将下载资源的任务，交由下载管理器进行

                    foreach (var task in _downloadTasks.Values)
                    {
                        Debug.LogFormat("[UpdateManager] start to download task:{0}", task.TargetURI);

                        DownloadManager.GetInstance().AddTask(task);
                    }
                }

                // Unlike the path below, this one returns without raising OnProgress.
                return true;
            }

            //===================================
            // 比较两个版本大小
            //需要比较Version
            if(_downloadedMasterDef.Version != _savedMasterDef.Version)
            {
                // A saved definition with a different version means the asset set cannot be
                // patched and a new app version is required.
                Debug.Log("[UpdateManger] asset version not match2");
				Debug.Log(_downloadedMasterDef.Version);
				Debug.Log(_savedMasterDef.Version);
                MustUpdateNewVersion.SafeInvoke();
                return false;
            }
            //===================================================

            // 如果下载下来的MD比本地保存的还旧，就不需要更新
            if (DateTime.Compare(_downloadedMasterDef.TimeStamp, _savedMasterDef.TimeStamp) <= 0)
            {
                // A remote timestamp equal to or older than the saved one queues nothing.
                // UpdateSavedMasterDefinition then rewrites the saved definition unchanged, and
                // the state stays CompareAssetVersion.
                _serverHaveNewVersion = false;
                return true;
            }
            _serverHaveNewVersion = true;

            foreach (var pair in _downloadedMasterDef.DataEntryDict)
            {
                // The same object as pair.Value, looked up again by key.
                var dataEntry = _downloadedMasterDef.DataEntryDict[pair.Key];
                var localURI = string.Empty;
                var remoteURI = string.Empty;


                // 比较每一个DataEntry，取得资源列表的更新状态
                if (_savedMasterDef.DataEntryDict.ContainsKey(pair.Key))
                {
                    var oldDataEntry = _savedMasterDef.DataEntryDict[pair.Key];

                    // Entries present in both definitions are queued only when IsNeedUpdate
                    // agrees.
                    if (IsNeedUpdate(dataEntry, oldDataEntry))
                    {           
                        // 判断是否是remote目录资源，不更新
                        if(dataEntry.IsRemote)
                        {
                            // Remote entries are skipped after the update check, so they never
                            // produce a task.
                            Debug.LogFormat("[UpdateManager] Asset \"{0}\" is remote asset.", pair.Key);
                            continue;
                        }
                        
                        // 需要更新
						Debug.LogFormat("[UpdateManager] Asset \"{0}\" need update new version.", pair.Key);

						_downloadedMasterDef.TryGetFullLocalURI(pair.Key, out localURI);
						_downloadedMasterDef.TryGetFullRemoteURI(pair.Key, out remoteURI);
                        AddTaskToDownloadList(remoteURI, localURI, pair.Key, true, pair.Value.SizeInBytes);
                    }
                    else
                    {
                        // 版本一致，但也存在文件丢失的情况
                        // 判断是否是remote目录资源，不更新
                        if(dataEntry.IsRemote)
                        {
                            Debug.LogFormat("[UpdateManager] Asset \"{0}\" is remote asset.", pair.Key);
                            continue;
                        }

                        // The existence check uses the saved definition's local path, while the
                        // download target comes from the downloaded definition.
                        _savedMasterDef.TryGetFullLocalURI(pair.Key, out localURI);
                        if (!File.Exists(localURI))
                        {
                            // A deleted or missing local file is fetched again even though its
                            // entry is unchanged.
                            Debug.LogFormat("[UpdateManager] Asset \"{0}\" Same version,but doesn't exist. downloading again", pair.Key);

						    _downloadedMasterDef.TryGetFullLocalURI(pair.Key, out localURI);
						    _downloadedMasterDef.TryGetFullRemoteURI(pair.Key, out remoteURI);

                            AddTaskToDownloadList(remoteURI, localURI, pair.Key, true,pair.Value.SizeInBytes);
                        }
                    }
                }
                // 本地无资源数据
                else
                {
                    // 判断是否是remote目录资源，不更新
                    if(dataEntry.IsRemote)
                    {
                        Debug.LogFormat("[UpdateManager] Asset \"{0}\" is remote asset.", pair.Key);
                        continue;
                    }
					// Entries that are new in the downloaded definition are always queued unless
					// remote.
					Debug.LogFormat("[UpdateManager] Asset \"{0}\" doesn't exist. downloading the latest version", pair.Key);
					_downloadedMasterDef.TryGetFullLocalURI(pair.Key, out localURI);
					_downloadedMasterDef.TryGetFullRemoteURI(pair.Key, out remoteURI);
                    AddTaskToDownloadList(remoteURI, localURI, pair.Key, true, pair.Value.SizeInBytes);
                }
            }

			// No changes in master definition file.
			if (_downloadTaskNameDict.Count == 0)
			{
				Debug.Log("[UpdateManager] There is no changes in the master defintion file.");

				// With no tasks queued the update is complete, and UpdateSavedMasterDefinition
				// returns at once.
				_state = AssetUpdateState.UpdateComplete;
			}
			else
			{
				_state = AssetUpdateState.DownloadAssets;

				foreach (var task in _downloadTasks.Values)
				{
					Debug.LogFormat("[UpdateManager] start to download task:{0}", task.TargetURI);

					// Tasks are handed over only after the whole list is built, so both
					// dictionaries are complete before any callback can remove from them.
					DownloadManager.GetInstance().AddTask(task);
				}
			}

            // Raised once here, also when nothing was queued.
            OnProgress.SafeInvoke();

            return true;
        }

        /// <summary>
        /// 资源是否需要更新
        /// </summary>
        /// <returns><c>true</c>, if data entry is needed to update, <c>false</c> otherwise.</returns>
        /// <param name="entryRemote">Entry remote.</param>
        /// <param name="entrySaved">Entry saved.</param>
        private bool IsNeedUpdate(RemoteDataEntry entryRemote, RemoteDataEntry entrySaved)
        {
            // Both conditions must hold. Example: a later timestamp with the same hash gives
            // false, and a different hash with an equal or older timestamp also gives false.
            return DateTime.Compare(entryRemote.TimeStamp, entrySaved.TimeStamp) > 0 && entryRemote.DataHash != entrySaved.DataHash;
        }

        /// <summary>
        /// 更新本地的资源清单
        /// </summary>
        /// <returns>The download process.</returns>
        public IEnumerator UpdateSavedMasterDefinition()
        {
            // 等待直至所有资源数据都已下载完毕
            while (_downloadTaskNameDict.Count > 0)
            {
                // Completed and failed callbacks both remove entries, so the loop ends once every
                // queued task has reported with TaskEventArgs.
                yield return null;
            }

            // After a failed asset download the saved definition keeps describing the files that
            // are there.
            if (_downloadTasks.Values.Any(task => task.TaskState != DownloadTaskStates.Succeeded))
                yield break;

            // When the server was not newer, the existing saved definition is written back as it
            // is.
            if(_serverHaveNewVersion)
            {
				_savedMasterDef = _downloadedMasterDef;
            }

            // Serialized with Newtonsoft.Json, indented, straight from the in-memory model.
            var masterDefintion = JsonConvert.SerializeObject(_savedMasterDef, Formatting.Indented);

            try
            {
                // StreamWriter replaces any existing file at the saved path.
                using (StreamWriter sw = new StreamWriter(_savedURI))
                {
                    sw.Write(masterDefintion);
                }
                Debug.Log("[UpdateManager] Master definition file has been successfully updated. ");
            }
            catch (System.Exception e)
            {
                // The error is logged and not rethrown, so the coroutine still ends normally and
                // the old file may remain.
                Debug.LogErrorFormat("[UpdateManager]Failed to write to \"{0}\". Error = {1}", _savedURI, e);
 
            }
        }

        /// <summary>
        /// Shared by the manifest and master-definition callbacks. It returns true only for
        /// TaskEventArgs with an empty ErrorMessage, and on that path it drops any pending entry
        /// keyed by _sourceURI.
        /// </summary>
        private bool DownloadSuccess(object sender, EventArgs args)
        {
            // If success
            if (args is AssetDownloadTask.TaskEventArgs taskEventArgs && string.IsNullOrEmpty(taskEventArgs.ErrorMessage))
            {
                if (_downloadTaskNameDict.ContainsKey(_sourceURI))
                    _downloadTaskNameDict.Remove(_sourceURI);
                
                return true; 
            }
            else
            {
                // Failure paths need the task itself to read its final state.
                var task = sender as AssetDownloadTask;
                if (task == null)
                {
                    Debug.LogError("[UpdateManager] Invalid download task object");
                    // This path returns before ErrorNeedRestart, so an invalid sender raises no
                    // event.
                    return false;
                }

                // If failed
                switch (task.TaskState)
                {
                    case DownloadTaskStates.Aborted:
                        Debug.LogError("[UpdateManager] Downloading master defintion file has been aborted. Why?");
                        break;
                    case DownloadTaskStates.Failed:
                    case DownloadTaskStates.Timeout:
                        Debug.LogWarning("[UpdateManager] Downlading master defintion file failed. Trying verifying local assets with saved master definition file");
                        break;
                }                
            }

            // Raised for every failure whose sender is a task, and the caller's waiting flag stays
            // false.
            ErrorNeedRestart.SafeInvoke();
            return false;
        }

        /// <summary>
        /// 添加Task到DownloadTask资源下载任务队列中
        /// </summary>
        /// <param name="remoteURI">Remote URI.</param>
        /// <param name="targetURI">Target URI.</param>
        /// <param name="assetName">Asset name.</param>
        /// <param name="isThreaded">If set to <c>true</c> is threaded.</param>
        private void AddTaskToDownloadList(string remoteURI, string targetURI, string assetName, bool isThreaded, long sizeInByte)
        {
            // Targets outside persistent storage are logged and dropped, so they are neither
            // downloaded nor waited for.
            if (!IsInsideFolder(targetURI, PlatformUtility.GetFullPersistentDataPath()))
            {
                Debug.LogErrorFormat("[UpdateManager] Asset \"{0}\" target path \"{1}\" is outside the data folder.", assetName, targetURI);
                return;
            }

            // Creates the target's folder up front; Directory.CreateDirectory does nothing if it
            // already exists.
            Directory.CreateDirectory(Path.GetDirectoryName(targetURI));
            var taskToDownload = new AssetDownloadTask(remoteURI, targetURI, isThreaded, sizeInByte);
            // Each asset task reports to OnDownloadTaskCompleted, which removes it from the
            // pending dictionary.
            taskToDownload.TaskFinishedEvent += OnDownloadTaskCompleted;
            // 添加已下载任务
            _downloadTaskNameDict.Add(taskToDownload.SourceURI, assetName);
            _downloadTasks.Add(taskToDownload.SourceURI, taskToDownload);
        }

        private static bool IsInsideFolder(string path, string folder)
        {
            // An empty path is never inside a folder; an empty folder is resolved as the current
            // directory.
            if (string.IsNullOrEmpty(path))
                return false;
            try
            {
                // The root gets exactly one trailing separator, so "/data/app2/x" is not taken as
                // inside "/data/app". Example: "/data/app/../etc/x" resolves to "/data/etc/x" and
                // fails the prefix test.
                var root = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder)
                    .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                // Ordinal comparison is case-sensitive, so paths that differ only in letter case
                // count as outside.
                return Path.GetFullPath(path).StartsWith(root, StringComparison.Ordinal);
            }
            catch (Exception)
            {
                // Paths that GetFullPath rejects, such as ones with invalid characters, count as
                // outside.
                return false;
            }
        }

        /// <summary>
        /// 处理资源下载完成回调
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="args">Arguments.</param>
        private void OnDownloadTaskCompleted(object sender, EventArgs args)
        {
            // Holds the lock for the whole callback, so dictionary removals and OnProgress calls
            // from different tasks do not interleave.
            lock (CallbackLock)
            {
                // On task download succeed.
                if (args is AssetDownloadTask.TaskEventArgs taskEventArgs && string.IsNullOrEmpty(taskEventArgs.ErrorMessage))
                {
                    var task = sender as AssetDownloadTask;
                    if (task != null)
                    {
                        // Remove the item in task queue
                        if (_downloadTaskNameDict.ContainsKey(task.SourceURI))
                        {
                            // Removing the entry is what lets UpdateSavedMasterDefinition's wait
                            // loop finish.
                            _downloadTaskNameDict.Remove(task.SourceURI);                           
                        }
						else
                        {
                            // A task this manager did not queue is still counted as progress.
                            Debug.LogWarningFormat("[UpdateManager] Asset has been downloaded from \"{0}\", but we did not request the operaiton.", task.SourceURI);
                        }

					    // Raised once per successful asset, after the removal.
					    OnProgress.SafeInvoke();
                    }
                }
                // On task download failed
                else if (args is AssetDownloadTask.TaskEventArgs errorTaskEventArgs)
                {
                    // Args of any type other than TaskEventArgs match neither branch, and the task
                    // then stays in the pending dictionary.
                    Debug.LogError("[UpdateManager] Failed to download asset. Error = |" + errorTaskEventArgs.Guid + "|" + errorTaskEventArgs.ErrorMessage);
                    // The task is no longer waited for, and the saved definition is kept.
                    if (sender is AssetDownloadTask task)
                        _downloadTaskNameDict.Remove(task.SourceURI);
                    // The failed task stays in _downloadTasks, so UpdateSavedMasterDefinition
                    // leaves the saved definition as it is.
                    ErrorNeedRestart.SafeInvoke();
                }
            }
        }

        /// <summary>
        /// 根据传入的资源名称，判断应该是以STreaming模式还是以Remote模式进行访问
        /// </summary>
        /// <returns>The asset root path.</returns>
        /// <param name="assetbundleName">Assetbundle name.</param>
        public string GetAssetRootPath(string assetbundleName)
        {
            //以saved为准
            RemoteDataEntry savedEntry;
			// Reads _savedMasterDef, so LoadSavedMasterDefinition must have produced a saved
			// definition first. Assets unknown to it are read from the streaming folder.
			if (!_savedMasterDef.DataEntryDict.TryGetValue(assetbundleName, out savedEntry))
            {
				return PlatformUtility.GetStreamingAssetPath();
			}
            //判断Streaming是否不存在,如果不存在，则也转为PersistanceDataPath访问
            RemoteDataEntry streamingEntry;
            // Assets known to the saved definition but absent from the bundled one, or with no
            // bundled definition at all, exist only in persistent storage.
            if (_streamingMasterDef == null || !_streamingMasterDef.DataEntryDict.TryGetValue(assetbundleName, out streamingEntry))
            {
                return PlatformUtility.GetFullPersistentDataPath();
            }            

            // Matching hashes mean the bundled copy is still current. Example: saved and streaming
            // hashes equal give the streaming path; after a patch changes the saved hash, the
            // persistent path is returned.
            return savedEntry.DataHash == streamingEntry.DataHash ? PlatformUtility.GetStreamingAssetPath() : PlatformUtility.GetFullPersistentDataPath();
        }

        /// <summary>
        /// Updates the progress.
        /// </summary>
        /// <param name="state">State.</param>
        /// <param name="progress">Progress.</param>
        private void UpdateProgress(AssetUpdateState state, float progress)
        {
            // Progress is stored per state and is overwritten whenever the stage or the value
            // changes.
            _state = state;
            _stateProgress = progress;
        }

        /// <summary>
        /// Static, so every instance raises the same handler; invoked when a definition's version
        /// does not match.
        /// </summary>
        public static Action MustUpdateNewVersion;
        /// <summary>
        /// Static and shared like MustUpdateNewVersion; invoked on failed downloads in both
        /// callbacks.
        /// </summary>
        public static Action ErrorNeedRestart;
        /// <summary>
        /// Per instance; raised after each successful asset download and at the end of a compare.
        /// </summary>
        public Action OnProgress;
    }
}
