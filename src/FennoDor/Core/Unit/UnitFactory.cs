using System.Collections.Generic;
using UnityEngine;
using FennoDor.Core.AssetManagement;
using FennoDor.Core.Common;

namespace FennoDor.Core.Unit
{
    /// <summary>
    /// Caches loaded assets by bundle and asset name, so repeated loads return the same object.
    /// </summary>
    public static class UnitFactory
    {
        private static readonly Dictionary<string, Object> PrefabDictionary = new Dictionary<string, Object>();

        /// <summary>
        /// 根据prefab的路径动态创建控制器 (这里的prefab必须是在Resource目录下的相对路径)  
        /// EG: Hero/hero01
        /// 可以传类型的
        /// </summary>
        public static T Load<T>(string assetName, string assetbundleName = "") where T : Object
        {
            Object loadAsset = null;
            var key = GetKey(assetbundleName, assetName);
            if (!PrefabDictionary.TryGetValue(key, out loadAsset))
            {
                // An empty bundle name loads from Resources. Otherwise the asset is loaded
                // synchronously from the named bundle. A null result is not cached, so the next
                // call tries again.
                loadAsset = string.IsNullOrEmpty(assetbundleName) ? Resources.Load<T>(assetName) : AssetBundleManager.GetInstance().LoadAssetSync<T>(assetbundleName, assetName);
                if (loadAsset != null)
                    PrefabDictionary[key] = loadAsset;
            }
            // The key ignores T, so an entry cached under another type makes this return null.
            return loadAsset as T;
        }


        public static void UnLoad(string assetName, string assetbundleName = "")
        {
            Object loadAsset = null;
            var key = GetKey(assetbundleName, assetName);
            if (PrefabDictionary.TryGetValue(key, out loadAsset))
            {
                // Removed from the cache first so later Load calls reload. A bundle is unloaded
                // with false, so objects already loaded from it are kept. A prefab from Resources
                // can't be unloaded on its own; once dropped here it goes with the unused assets.
                PrefabDictionary.Remove(key);
                if (string.IsNullOrEmpty(assetbundleName))
                {
                    if (!(loadAsset is GameObject))
                        Resources.UnloadAsset(loadAsset);
                }
                else
                    AssetBundleManager.GetInstance().UnloadAssetBundle(assetbundleName, false);
            }
            else
            {

                Debug.LogWarning("[UnitFactory] not cached asset:" + assetbundleName + "/" + assetName);
            }
        }

        private static string GetKey(string assetbundleName, string prefabPath)
        {
            // Example: bundle "units" and asset "hero01" give "units_hero01". Resources assets get
            // "_hero01".
            return assetbundleName + "_" + prefabPath;
        }

        /// <summary>
        /// Drops the cache entry without unloading the asset.
        /// </summary>
        public static void ClearCachePrefab(string assetName, string assetbundleName = "")
        {
            var key = GetKey(assetbundleName, assetName);
            if (PrefabDictionary.ContainsKey(key))
                PrefabDictionary.Remove(key);
        }
    }
}
