using System;
using System.IO;
using UnityEngine;

namespace FennoDor.Core.Utils {
    /// <summary>
    /// Platform utility.
    /// </summary>
    public static class PlatformUtility {

        /// <summary>
        /// Relative folder under the persistent data path, joined by plain concatenation, so it
        /// keeps its leading slash.
        /// </summary>
        static string _dataFolderName = "/assets";
        /// <summary>
        /// Remote base uRI.
        /// </summary>
        static string _baseRemoteURI = "http://203.0.113.10/bowling/";
        /// <summary>
        /// The asset version.
        /// </summary>
        static string _assetVersion = "0000";

        /// <summary>
        /// The name of the master definition file.
        /// </summary>
        static string _masterDefinitionFileName = "master_definition.json";
        /// <summary>
        /// The name of the asset bundle output folder.
        /// </summary>
        static string _assetBundleOutputFolder = "AssetBundles";

        /// <summary>
        /// The name of the debug log output folder.
        /// </summary>
        static string _debugLogOutputFolder = "DebugLog";

        /// <summary>
        /// The name of the local master definition folder.
        /// </summary>
		static string _localMasterDefFolder = "MasterDefinition";

        /// <summary>
        /// The name of local SDK config folder.
        /// </summary>
		static string _localSDKConfig = "SDKConfig";

        /// <summary>
        /// The name of the platform.
        /// </summary>
        private static string _platformName;

        /// <summary>
        /// The platform name.
        /// </summary>
        public static string PlatformName {
            // The platform name is worked out once from Application.platform and cached for the
            // life of the process.
            get {
                if (string.IsNullOrEmpty(_platformName)) {
                    _platformName = GetPlatformForAssetBundles(Application.platform);
                }

                return _platformName;
            }
        }

        /// <summary>
        /// The platform type.
        /// </summary>
        public static int PlatformType {
            get {
                int platType;
                // Numeric codes by platform name: ios 1, android 2, and everything else, desktop
                // players included, 4.
                switch (PlatformName) {
                    case "ios":
                        platType = 1;
                        break;
                    case "android":
                        platType = 2;
                        break;
                    default:
                        platType = 4;
                        break;
                }
                return platType;
            }
        }

        /// <summary>
        /// The name of the application persistent data path.
        /// </summary>
        private static string _applicationPersistentDataPath;

        /// <summary>
        /// The application persistent data path.
        /// </summary>
        public static string ApplicationPersistentDataPath {
            get {
                // Caches Application.persistentDataPath on first read, so later reads return the
                // same string.
                if (string.IsNullOrEmpty(_applicationPersistentDataPath)) {
                    _applicationPersistentDataPath = Application.persistentDataPath;
                }

                return _applicationPersistentDataPath;
            }
        }

        /// <summary>
        /// Log folder under the persistent data path; it is created on demand unless
        /// createIfNonExist is false.
        /// </summary>
        public static string GetDebugLogOutputPath(bool createIfNonExist = true) {
            string debugLogOutputPath = Path.Combine(ApplicationPersistentDataPath, _debugLogOutputFolder);
            if (createIfNonExist && !Directory.Exists(debugLogOutputPath)) {
                Directory.CreateDirectory(debugLogOutputPath);
            }

            return debugLogOutputPath;
        }

        /// <summary>
        /// Gets the asset bundle output path.
        /// </summary>
        /// <returns>The asset bundle output path.</returns>
        public static string GetAssetBundleOutputPath(bool createIfNonExist = true) {
            // Rooted at the process working directory rather than persistent data, e.g.
            // <cwd>/AssetBundles/android.
            string assetBundleOutputPath = Path.Combine(Environment.CurrentDirectory, Path.Combine(_assetBundleOutputFolder, PlatformName));

            if (createIfNonExist && !Directory.Exists(assetBundleOutputPath)) {
                Directory.CreateDirectory(assetBundleOutputPath);
            }

            return assetBundleOutputPath;
        }

        /// <summary>
        /// Gets the master definition local folder.
        /// </summary>
        /// <returns>The master definition local folder.</returns>
        public static string GetMasterDefinitionLocalFolder(bool createIfNonExist = true) {
            // Also relative to the working directory, so the result depends on where the process
            // was started.
            string masterDefinitionLocalFolder = Path.Combine(Environment.CurrentDirectory, _localMasterDefFolder);

            if (createIfNonExist && !Directory.Exists(masterDefinitionLocalFolder)) {
                Directory.CreateDirectory(masterDefinitionLocalFolder);
            }

            return masterDefinitionLocalFolder;
        }

        /// <summary>
        /// Gets the master definition local Uri.
        /// </summary>
        /// <returns>The master definition local Uri.</returns>
        public static string GetMasterDefinitionLocalURI() {
            // Calling this creates the master definition folder as a side effect, because the
            // default createIfNonExist is true.
            return Path.Combine(GetMasterDefinitionLocalFolder(), _masterDefinitionFileName);
        }

        /// <summary>
        /// Gets the local sdk config folder.
        /// </summary>
        /// <returns>The local sdk config path.</returns>
        /// <param name="createIfNonExist">If set to <c>true</c> create if non exist.</param>
        public static string GetSDKConfigLocalFolder(bool createIfNonExist = true) {
            string sdkConfigDataLocalPath = Path.Combine(Environment.CurrentDirectory, _localSDKConfig);

            if (createIfNonExist && !Directory.Exists(sdkConfigDataLocalPath)) {
                Directory.CreateDirectory(sdkConfigDataLocalPath);
            }

            return sdkConfigDataLocalPath;
        }

        /// <summary>
        /// Gets ADID config Uri.
        /// </summary>
        /// <returns>ADID data config URI.</returns>
        public static string GetSDKConfigLocalURI() {
            // Calling this also creates the SDK config folder, through the default
            // createIfNonExist.
            return Path.Combine(GetSDKConfigLocalFolder(), "ADIDConfig.xml");
        }

        /// <summary>
        /// Gets the full persistent data path.
        /// </summary>
        /// <returns>The full persistent data path.</returns>
        public static string GetFullPersistentDataPath(bool createIfNonExist = true) {
            // Built with '/' rather than Path.Combine, e.g. <persistent>/assets/ios.
            string dataPath = ApplicationPersistentDataPath + _dataFolderName + "/" + PlatformName;

            if (createIfNonExist && !Directory.Exists(dataPath)) {
                Directory.CreateDirectory(dataPath);
            }

            return dataPath;
        }

        /// <summary>
        /// Gets the manifest URI in remote assetserver.
        /// </summary>
        /// <returns>The manifest remote URI.</returns>
        public static  string GetFullManifestRemoteURI() {
            // Layout is base/platform/version/platform; the manifest file carries the platform
            // name. The default base already ends in '/', so a '//' appears unless Init supplies a
            // base without one.
            return _baseRemoteURI + Path.AltDirectorySeparatorChar + PlatformName + Path.AltDirectorySeparatorChar + _assetVersion + Path.AltDirectorySeparatorChar
            + PlatformName;
        }

        /// <summary>
        /// Gets the remote master definition source URI.
        /// </summary>
        /// <returns>The remote master definition source URI.</returns>
        public static  string GetFullMasterDefinitionSourceURI() {
            // Same base/platform/version prefix as the manifest, ending in the master definition
            // file name.
            return _baseRemoteURI + Path.AltDirectorySeparatorChar + PlatformName + Path.AltDirectorySeparatorChar + _assetVersion + Path.AltDirectorySeparatorChar
            + _masterDefinitionFileName;
        }

        /// <summary>
        /// Shared prefix of the remote asset URIs, with no trailing separator.
        /// </summary>
        public static string GetRemoteAssetURIWithPlatformAndVesion() {
            return _baseRemoteURI + Path.AltDirectorySeparatorChar + PlatformName + Path.AltDirectorySeparatorChar + _assetVersion;
        }

        /// <summary>
        /// Get the manifest Uri in persitent data path.
        /// </summary>
        /// <returns>The manifest local URI.</returns>
        public static string GetFullManifestLocalURI() {
            // Local manifest path, named after the platform as on the server; creates the data
            // folder if it is absent.
            return GetFullPersistentDataPath() + Path.AltDirectorySeparatorChar + PlatformName;
        }

        /// <summary>
        /// Gets the remote URI.
        /// </summary>
        /// <returns>The remote URI.</returns>
        public static 	 string GetRemoteURI() {
            return _baseRemoteURI;
        }

        /// <summary>
        /// Gets the name of the platform for asset bundles.
        /// </summary>
        /// <returns>The platform for asset bundles.</returns>
        /// <param name="platform">Platform.</param>
        static string GetPlatformForAssetBundles(RuntimePlatform platform) {
            // These names form both the local and the remote folder segment, so changing one means
            // the server layout must change too.
            switch (platform) {
                case RuntimePlatform.Android:
                    return "android";
                case RuntimePlatform.IPhonePlayer:
                    return "ios";
                case RuntimePlatform.WindowsPlayer:
                    return "windows";
                case RuntimePlatform.OSXPlayer:
                    return "osx";
                default:
                    return "other";
            }
        }

        /// <summary>
        /// Directories are made first so that every File.Copy target folder exists. Targets come
        /// from string replacement, so each occurrence of sourceDir in a path is rewritten.
        /// </summary>
        public static void DirectoryCopy(string sourceDir, string targetDir, bool overwrite = true) {
            var directories = Directory.GetDirectories(sourceDir, "*", SearchOption.AllDirectories);
            foreach (var directory in directories) {
                Directory.CreateDirectory(directory.Replace(sourceDir, targetDir));
            }

            var files = Directory.GetFiles(sourceDir, "*.*", SearchOption.AllDirectories);
            foreach (var file in files) {
                File.Copy(file, file.Replace(sourceDir, targetDir), overwrite);
            }
        }

        /// <summary>
        /// Gets the stream asset path.
        /// </summary>
        /// <returns>The stream asset path.</returns>
        public static string GetStreamingAssetPath() {
            return Application.streamingAssetsPath;
        }

        /// <summary>
        /// Gets the WWW stream asset path.
        /// </summary>
        /// <returns>The WWW stream asset path.</returns>
        public static string GetWWWStreamingAssetPath() {
            if (Application.streamingAssetsPath.Contains("://"))
                return Application.streamingAssetsPath;
            else
                return string.Format("file://{0}", Application.streamingAssetsPath);
        }

        /// <summary>
        /// Gets the current path.
        /// </summary>
        /// <returns>The current path.</returns>
        public static string GetCurrentPath() {
            // Backslashes become '/' so the result joins with the '/'-built paths here.
            return Environment.CurrentDirectory.Replace("\\", "/");
        }

        /// <summary>
        /// Clears the local asset folder.
        /// </summary>
        public static void ClearLocalAssetFolder() {
            string assetsLocalFolder = GetFullPersistentDataPath();
            // Deletes the whole per-platform asset tree recursively. GetFullPersistentDataPath
            // creates the folder first, so the delete has a folder to act on.
            Directory.Delete(assetsLocalFolder, true);
        }


        /// <summary>
        /// Overrides the built-in server base and version; it has to run before any remote URI is
        /// built.
        /// </summary>
        public static void Init(string assetServer, string assetVersion) {
            _baseRemoteURI = assetServer;
            _assetVersion = assetVersion;
        }
    }
}
