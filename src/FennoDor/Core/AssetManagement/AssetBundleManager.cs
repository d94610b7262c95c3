using System.Collections.Generic;
using System.IO;
using UnityEngine;
using FennoDor.Core.Common;
using FennoDor.Core.Utils;

namespace FennoDor.Core.AssetManagement
{
    /// <summary>
    /// Loads asset bundles from the folder UpdateManager names for each, keeps them once loaded,
    /// and updates the load operations in progress every frame.
    /// </summary>
    public class AssetBundleManager : Singleton<AssetBundleManager>
    {
        private const string ManifestAssetName = "AssetBundleManifest";

        private readonly Dictionary<string, LoadedAssetBundle> _loadedAssetBundles = new Dictionary<string, LoadedAssetBundle>();
        private readonly Dictionary<string, string> _loadingErrors = new Dictionary<string, string>();
        private readonly List<AssetBundleLoadOperation> _inProgressOperations = new List<AssetBundleLoadOperation>();
        private UpdateManager _updateManager;

        #region Properties
        /// <summary>
        /// The manifest of all asset bundles, set by the manifest load.
        /// </summary>
        public AssetBundleManifest AssetBundleManifestInstance { get; set; }
        #endregion Properties

        #region Methods
        /// <summary>
        /// Hands over the update manager whose GetAssetRootPath tells where each bundle lies.
        /// </summary>
        public void SetUpdateManager(UpdateManager updateManager)
        {
            _updateManager = updateManager;
        }

        /// <summary>
        /// Loads the bundle from "root/name", with the root that the update manager names for it,
        /// or gives the one already loaded; null when it is missing.
        /// </summary>
        public LoadedAssetBundle LoadAssetBundleSync(string assetBundleName)
        {
            return LoadAssetBundleFromFile(assetBundleName, Path.Combine(_updateManager.GetAssetRootPath(assetBundleName), assetBundleName));
        }

        /// <summary>
        /// Loads the bundle from the file and keeps it under its name, or gives the one already
        /// loaded. A missing file logs an error, is remembered as the bundle's error and gives null.
        /// </summary>
        private LoadedAssetBundle LoadAssetBundleFromFile(string assetBundleName, string bundlePath)
        {
            LoadedAssetBundle loadedAssetBundle;
            if (_loadedAssetBundles.TryGetValue(assetBundleName, out loadedAssetBundle))
                return loadedAssetBundle;

            var assetBundle = File.Exists(bundlePath) ? AssetBundle.LoadFromFile(bundlePath) : null;
            if (assetBundle == null)
            {
                _loadingErrors[assetBundleName] = string.Format("[AssetBundleManager] Failed to load asset bundle \"{0}\" from \"{1}\".", assetBundleName, bundlePath);
                DebugManager.GetInstance().LogError(_loadingErrors[assetBundleName]);
                return null;
            }

            _loadingErrors.Remove(assetBundleName);
            loadedAssetBundle = new LoadedAssetBundle(assetBundle);
            _loadedAssetBundles.Add(assetBundleName, loadedAssetBundle);
            return loadedAssetBundle;
        }

        /// <summary>
        /// Gives the bundle when it is loaded, otherwise false with its load error, if any.
        /// </summary>
        public bool TryGetLoadedAssetBundle(string assetBundleName, out LoadedAssetBundle loadedAssetBundle, out string error)
        {
            _loadingErrors.TryGetValue(assetBundleName, out error);
            return _loadedAssetBundles.TryGetValue(assetBundleName, out loadedAssetBundle);
        }

        /// <summary>
        /// Loads an asset from a bundle at once, loading the bundle first; null when either is
        /// missing.
        /// </summary>
        public T LoadAssetSync<T>(string assetBundleName, string assetName) where T : UnityEngine.Object
        {
            var loadedAssetBundle = LoadAssetBundleSync(assetBundleName);
            return loadedAssetBundle == null ? null : loadedAssetBundle.AssetBundle.LoadAsset<T>(assetName);
        }

        /// <summary>
        /// Loads the bundle and starts an asynchronous load of one of its assets.
        /// </summary>
        public AssetBundleLoadAssetOperationFull<T> LoadAssetAsync<T>(string assetBundleName, string assetName) where T : UnityEngine.Object
        {
            LoadAssetBundleSync(assetBundleName);
            var operation = new AssetBundleLoadAssetOperationFull<T>(assetBundleName, assetName);
            _inProgressOperations.Add(operation);
            return operation;
        }

        /// <summary>
        /// Loads the platform's manifest bundle from where the update puts it (the downloaded or
        /// copied one) and starts the load that sets AssetBundleManifestInstance.
        /// </summary>
        public AssetBundleLoadManifestOperation LoadManifest()
        {
            LoadAssetBundleFromFile(PlatformUtility.PlatformName, PlatformUtility.GetFullManifestLocalURI());
            var operation = new AssetBundleLoadManifestOperation(PlatformUtility.PlatformName, ManifestAssetName);
            _inProgressOperations.Add(operation);
            return operation;
        }

        /// <summary>
        /// Unloads a loaded bundle and forgets it.
        /// </summary>
        public void UnloadAssetBundle(string assetBundleName, bool unloadAllLoadedObjects)
        {
            LoadedAssetBundle loadedAssetBundle;
            if (!_loadedAssetBundles.TryGetValue(assetBundleName, out loadedAssetBundle))
                return;

            loadedAssetBundle.AssetBundle.Unload(unloadAllLoadedObjects);
            _loadedAssetBundles.Remove(assetBundleName);
        }

        private void Update()
        {
            for (int i = _inProgressOperations.Count - 1; i >= 0; --i)
            {
                if (!_inProgressOperations[i].Update())
                    _inProgressOperations.RemoveAt(i);
            }
        }
        #endregion Methods
    }
}
