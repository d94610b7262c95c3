/*
 * Holds the master definition as a dictionary of RemoteDataEntry records keyed by a string, along
 * with a version and a timestamp. Each TryGet method finds an entry by exact key. It then either
 * copies one of the entry's fields or builds a path by joining a platform base folder, the entry's
 * sub-folder and the entry name. On a miss, every lookup returns false with an empty or default
 * out value. The total size is a cached sum that is recomputed only in AfterDeserialized and
 * BeforeSerialized.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FennoDor.Core.Utils;

namespace FennoDor.Core.AssetManagement
{
    /// <summary>
    /// A model class contains all information from the Remote Master Definition file.
    /// This class has 2 data managing methonds, based on the Serialized data
    /// </summary>
    public class MasterDefinitionModel : AssetDataModel
    {
        //Total size of all data entries
        long _totalSizeInBytes;

        //version of model data
        private long _masterDefVersion = 3;

        /// <summary>
        /// Every TryGet method looks up keys here with the dictionary's default string comparer, so
        /// a key must match exactly, including its case and separators.
        /// </summary>
        public Dictionary<string, RemoteDataEntry> DataEntryDict = new Dictionary<string, RemoteDataEntry>();
        
        public MasterDefinitionModel()
        {
            _totalSizeInBytes = 0;
        }

        public DateTime TimeStamp { get; set; }

        /// <summary>
        /// A new instance reports 3, and the setter lets a loaded or caller-supplied value replace
        /// it.
        /// </summary>
        public override long Version
        {
            get
            {
                return _masterDefVersion;
            }
            set
            {
                _masterDefVersion = value;
            }
        }

        /// <summary>
        /// 数据总大小
        /// </summary>
        public long TotalSizeInBytes
        {
            get
            {
                // This value reflects only the last AfterDeserialized or BeforeSerialized pass, so
                // entries added to or removed from DataEntryDict since then are not counted until
                // the next pass.
                return _totalSizeInBytes;
            }
        }

        /// <summary>
        /// 获取数据(包括配置文件哦)
        /// </summary>
        /// <param name="dataKey"></param>
        /// <param name="dataEntry"></param>
        /// <returns></returns>
        public bool TryGetDataEntry(string dataKey, out RemoteDataEntry dataEntry)
        {
            return DataEntryDict.TryGetValue(dataKey, out dataEntry);
        }

        /// <summary>
        /// 取路径(走下载 http 自带地址)
        /// </summary>
        public bool TryGetFullRemoteURI(string dataKey, out string remoteURI)
        {
            RemoteDataEntry dataEntry;
            if (DataEntryDict.TryGetValue(dataKey, out dataEntry))
            {
                var remoteBundlesURI = PlatformUtility.GetRemoteAssetURIWithPlatformAndVesion();
                // Leading spaces and slashes are trimmed because Path.Combine drops everything
                // before a rooted second argument. For example, base B with sub-folder " /ui"
                // gives B/ui, then B/ui/menu for entry name menu, where an untrimmed "/ui" would
                // have discarded B. RemoteSubFolder must be non-null here.
                remoteBundlesURI = Path.Combine(remoteBundlesURI, dataEntry.RemoteSubFolder.TrimStart(' ', '/', '\\'));
                remoteURI = Path.Combine(remoteBundlesURI, dataEntry.EntryName);
                return true;
            }

            remoteURI = string.Empty;

            return false;
        }


        /// <summary>
        /// 取路径，(局域网的资源地址)
        /// </summary>
        public bool TryGetGeneratedAssetBundlePath(string dataKey, out string abPath)
        {
            var localBundlesURI = PlatformUtility.GetAssetBundleOutputPath(false);

            RemoteDataEntry dataEntry;
            if (DataEntryDict.TryGetValue(dataKey, out dataEntry))
            {
                // This uses the same trimming as the remote path but joins under the asset bundle
                // output folder, so an entry with an empty LocalSubFolder resolves to the output
                // folder plus the entry name. LocalSubFolder must be non-null.
                var abFolder = Path.Combine(localBundlesURI, dataEntry.LocalSubFolder.TrimStart(' ', '/', '\\'));
                abPath = Path.Combine(abFolder, dataEntry.EntryName);

                return true;
            }

            abPath = string.Empty;

            return false;
        }


        /// <summary>
        /// 取路径，(用户本地目录)
        /// </summary>
        public bool TryGetFullLocalURI(string dataKey, out string localURI)
        {
            RemoteDataEntry dataEntry;
            if (DataEntryDict.TryGetValue(dataKey, out dataEntry))
            {
                // This resolves under the persistent data folder, the folder
                // RemoteAssetBundleLoader downloads into, whereas TryGetGeneratedAssetBundlePath
                // resolves under the build output folder.
                var localFolder = PlatformUtility.GetFullPersistentDataPath(false);
                localFolder = Path.Combine(localFolder, dataEntry.LocalSubFolder.TrimStart(' ', '/', '\\'));
                localURI = Path.Combine(localFolder, dataEntry.EntryName);

                return true;
            }

            localURI = string.Empty;

            return false;
        }

        /// <summary>
        /// 取数据的hash值
        /// </summary>
        public bool TryGetDataHash(string dataKey, out string dataHash)
        {
            RemoteDataEntry dataEntry;
            if (DataEntryDict.TryGetValue(dataKey, out dataEntry))
            {
                dataHash = dataEntry.DataHash;
                return true;
            }

            dataHash = string.Empty;

            return false;
        }

        /// <summary>
        /// 取数据的类型
        /// </summary>
        public bool TryGetDataType(string dataKey, out AssetDataTypes dataType)
        {
            RemoteDataEntry dataEntry;
            if (DataEntryDict.TryGetValue(dataKey, out dataEntry))
            {
                dataType = dataEntry.DataType;
                return true;
            }

            dataType = AssetDataTypes.Unknown;

            return false;
        }

        /// <summary>
        /// 取数据大小
        /// </summary>
        /// <param name="dataKey"></param>
        /// <param name="dataSize"></param>
        /// <returns></returns>
        public bool TryGetRecoredDataSize(string dataKey, out long dataSize)
        {
            RemoteDataEntry dataEntry;
            if (DataEntryDict.TryGetValue(dataKey, out dataEntry))
            {
                dataSize = dataEntry.SizeInBytes;
                return true;
            }

            // A miss reports size 0, the same as an entry recorded with zero bytes, so only the
            // return value tells them apart.
            dataSize = 0;

            return false;
        }

        /// <summary>
        /// 重置
        /// </summary>
        public override void Reset()
        {
            // Only the entries are cleared, and the version, timestamp and cached total keep their
            // values until a serialization hook recomputes the total.
            DataEntryDict.Clear();
        }

        /// <summary>
        /// 反序列化之后, 算本地大小
        /// </summary>
        protected override void AfterDeserialized()
        {
            // The sum restarts from zero so repeated calls don't accumulate; for example, entries
            // of 100 and 250 bytes give 350.
            _totalSizeInBytes = 0;
            foreach (var entryPair in DataEntryDict)
            {
                _totalSizeInBytes += entryPair.Value.SizeInBytes;
            }
        }
        
        protected override void BeforeSerialized()
        {
            // The cached total is refreshed before writing, so edits made to DataEntryDict since
            // loading are counted.
            _totalSizeInBytes = 0;
            foreach (var entryPair in DataEntryDict)
            {
                _totalSizeInBytes += entryPair.Value.SizeInBytes;
            }
        }
    }
}
