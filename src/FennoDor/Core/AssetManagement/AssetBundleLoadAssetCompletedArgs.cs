/*
 * Carries the outcome of one asset load to completion handlers: the loaded object, its bundle name
 * and asset name, with a typed getter for the object.
 */
using System;
using UnityEngine;

namespace FennoDor.Core.AssetManagement
{
    public class AssetBundleLoadAssetCompletedArgs : EventArgs
    {
        UnityEngine.Object _loadedAsset;

        public AssetBundleLoadAssetCompletedArgs(UnityEngine.Object loadedAsset, string bundleName, string loadedAssetName)
        {
            _loadedAsset = loadedAsset;
            AssetBundleName = bundleName;
            AssetName = loadedAssetName;
        }

        #region Properties
        public string AssetBundleName { get; private set; }
        public string AssetName { get; private set; }
        #endregion Properties

        #region Methods
        /// <summary>
        /// Uses a direct cast, so asking for a type the object is not throws InvalidCastException;
        /// a null or destroyed Unity object yields null.
        /// </summary>
        public T GetAsset<T>() where T : UnityEngine.Object
        {
            if (_loadedAsset == null)
                return null;

            return (T)_loadedAsset;
        }


        #endregion Methods
    }
}
