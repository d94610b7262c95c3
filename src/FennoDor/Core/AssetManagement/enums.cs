/*
 * Enumerations and a record type for asset downloading: download task states, kinds of asset data,
 * asset update stages, and a struct describing one remote data entry with its folders, hash, size
 * and timestamp.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UnityEngine;

namespace FennoDor.Core.AssetManagement
{
    public enum DownloadTaskStates
    {
        Idle,
        Downloading,
        Aborted,
        Failed,
        Timeout,
        Succeeded,
    }

    public enum AssetDataTypes
    {
        Unknown,
        AssetBundle,
        Manifest,
        TextData,
        BinaryData,
    }

    public enum AssetUpdateState
    {
        Init,
        DownloadManifest,
        DownloadMaseterDefinition,
        CompareAssetVersion,
        DownloadAssets,
        UpdateComplete,
    }

    public struct RemoteDataEntry
    {
        public string EntryName;
        public string RemoteSubFolder;
        public string LocalSubFolder;
        public string DataHash;

        public bool IsRemote;
        public long SizeInBytes;

        public System.DateTime TimeStamp;

        /// <summary>
        /// Json.NET writes DataType as its member name, for example "AssetBundle", rather than the
        /// number 1.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public AssetDataTypes DataType;
    }
}
