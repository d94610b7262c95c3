/*
 * Loads one asset from an asset bundle step by step and reports it through a completion event. A
 * caller polls Update and IsDone. The full operation waits until the AssetBundleManager singleton
 * has the named bundle loaded, starts an asynchronous LoadAssetAsync request, and raises the event
 * with the asset and names once that request is done. The simulation variant holds a ready object
 * and reports done at once, and the manifest variant also stores the loaded AssetBundleManifest on
 * the manager. An error reported by the manager ends the operation without raising the event.
 */
using System;
using FennoDor.Core.AssetManagement;
using UnityEngine;
using FennoDor.Core.Common;

#region Methods
#region AssetBundleLoadAssetOperation
namespace FennoDor.Core.AssetManagement
{
    public abstract class AssetBundleLoadAssetOperation : FennoDor.Core.AssetManagement.AssetBundleLoadOperation
    {
        /// <summary>
        /// Holds completion handlers; the subclasses invoke it directly from IsDone.
        /// </summary>
        protected EventHandler _onLoadCompleted;

        public abstract T GetAsset<T>() where T : UnityEngine.Object;

        public event EventHandler LoadCompletedEvent
        {
            add
            {
                // Removing before adding keeps each handler at most once, so subscribing the same
                // handler twice still calls it once per raise.
                _onLoadCompleted -= value;
                _onLoadCompleted += value;
            }

            remove
            {
                _onLoadCompleted -= value;
            }
        }
    }
}
#endregion AssetBundleLoadAssetOperation

#region AssetBundleLoadAssetSimulationOperation
namespace FennoDor.Core.AssetManagement
{
    public class AssetBundleLoadAssetSimulationOperation : FennoDor.Core.AssetManagement.AssetBundleLoadAssetOperation
    {
        #region Constructor
        public AssetBundleLoadAssetSimulationOperation(UnityEngine.Object simulatedObject, string assetBundleName,
            string assetName)
        {
            _simulatedObject = simulatedObject;
            _assetBundleName = assetBundleName;
            _assetName = assetName;
        }
        #endregion Constructor

        #region Fields
        UnityEngine.Object _simulatedObject;
        string _assetBundleName;
        string _assetName;
        #endregion Fields


        #region Methods
        public override T GetAsset<T>()
        {
            // Unlike the event args' getter, as returns null instead of throwing when the object
            // is not a T.
            return _simulatedObject as T;
        }

        public override bool Update()
        {
            // Returns false, the same value the full operation returns once its request exists.
            return false;
        }

        public override bool IsDone()
        {
            // Reports done on every call, raising the event with the simulated object first when
            // handlers are attached.
            if (_onLoadCompleted != null)
            {
                var assetBundleLoadAssetCompletedArgs = new AssetBundleLoadAssetCompletedArgs(_simulatedObject, _assetBundleName, _assetName);
                _onLoadCompleted(this, assetBundleLoadAssetCompletedArgs);
            }

            return true;
        }


        public override float Progress
        {
            // Always complete, since the object was supplied up front.
            get { return 1.0f; }
        }


        #endregion Methods
    }
}
#endregion

#region AssetBundleLoadAssetOperationFull<T>
namespace FennoDor.Core.AssetManagement
{
    public class AssetBundleLoadAssetOperationFull<T> : FennoDor.Core.AssetManagement.AssetBundleLoadAssetOperation where T : UnityEngine.Object
    {
        #region Constructor
        public AssetBundleLoadAssetOperationFull(string bundleName, string assetName)
        {
            _assetBundleName = bundleName;
            _assetName = assetName;
        }
        #endregion Constructor

        #region Fields
        protected string _assetBundleName;
        protected string _assetName;
        /// <summary>
        /// Filled through the out parameter of TryGetLoadedAssetBundle on each Update before the
        /// request exists; a non-null value with no request makes IsDone finish with an error.
        /// </summary>
        protected string _loadingError;
        /// <summary>
        /// Null until the bundle is available; once it exists, the operation waits on the asset
        /// instead of the bundle.
        /// </summary>
        protected AssetBundleRequest _request;
        #endregion Fields


        #region Methods
        public virtual T GetAsset()
        {
            // Null until the request has finished; the as cast also gives null if the loaded
            // object is not a T.
            if (_request != null && _request.isDone)
            {
                return _request.asset as T;
            }

            return null;
        }


        /// <summary>
        /// Same check as GetAsset, but the caller picks the returned type independently of the T
        /// used for loading.
        /// </summary>
        public override TRetT GetAsset<TRetT>()
        {
            if (_request != null && _request.isDone)
            {
                return _request.asset as TRetT;
            }

            return null;
        }

        public override bool Update()
        {
            // The request is created once; later calls leave it to finish on its own.
            if (_request != null)
                return false;

            LoadedAssetBundle loadedAssetBundle = null;
            // If the manager reports the bundle loaded, the request for type T starts; otherwise
            // Update returns true and the next call tries again.
            if (FennoDor.Core.Common.Singleton<AssetBundleManager>.Instance.TryGetLoadedAssetBundle(_assetBundleName, out loadedAssetBundle, out _loadingError))
            {
                _request = loadedAssetBundle.AssetBundle.LoadAssetAsync<T>(_assetName);
                return false;
            }

            return true;
        }

        public override bool IsDone()
        {
            // A manager error with no request is logged and ends the operation without raising the
            // completion event.
            if (_request == null && _loadingError != null)
            {
                FennoDor.Core.Utils.DebugManager.GetInstance().LogError(_loadingError);
                return true;
            }

            if (_request != null && _request.isDone)
            {
                if (_onLoadCompleted != null)
                {
                    var eventArgs = new AssetBundleLoadAssetCompletedArgs(_request.asset, _assetBundleName, _assetName);
                    _onLoadCompleted(this, eventArgs);
                }
                return true;
            }

            // Still waiting on the bundle or on the request.
            return false;
        }

        public override float Progress
        {
            // Zero until the bundle is loaded and the request exists.
            get { return _request != null ? _request.progress : 0f; }
        }


        #endregion Methods
    }
}
#endregion AssetBundleLoadAssetOperationFull<T>

#region AssetBundleLoadManifestOperation
namespace FennoDor.Core.AssetManagement
{
    public class AssetBundleLoadManifestOperation : FennoDor.Core.AssetManagement.AssetBundleLoadAssetOperationFull<AssetBundleManifest>
    {
        #region Constructor
        public AssetBundleLoadManifestOperation(string bundleName, string assetName)
            : base(bundleName, assetName)
        {
        }
        #endregion Constructor


        #region Methods
        public override bool Update()
        {
            // The base call starts the manifest request once the bundle is loaded; its return
            // value is ignored here.
            base.Update();

            if (_request != null && _request.isDone)
            {
                // The result is stored even when null, so a failed load replaces any manifest the
                // manager held before.
                FennoDor.Core.Common.Singleton<AssetBundleManager>.Instance.AssetBundleManifestInstance = GetAsset();
                // Relies on UnityEngine.Object's bool conversion, which is false for null or
                // destroyed objects.
                if (FennoDor.Core.Common.Singleton<AssetBundleManager>.Instance.AssetBundleManifestInstance)
                    FennoDor.Core.Utils.DebugManager.GetInstance().Log("[AssetBundleLoadManifest] Asset Bundle manifest has been loaded.");
                else
                    FennoDor.Core.Utils.DebugManager.GetInstance().LogWarning("[AssetBundleLoadManifest] Failed to load Asset Bundle manifest.");
                // Returns false once the request is done and true while the bundle or the request
                // is still pending.
                return false;
            }

            return true;
        }


        #endregion Methods
    }
}
#endregion AssetBundleLoadManifestOperation
#endregion Methods
