using UnityEngine;

namespace FennoDor.Core.AssetManagement
{
    /// <summary>
    /// An asset bundle that AssetBundleManager has loaded and keeps.
    /// </summary>
    public class LoadedAssetBundle
    {
        public LoadedAssetBundle(AssetBundle assetBundle)
        {
            AssetBundle = assetBundle;
        }

        /// <summary>
        /// The loaded bundle.
        /// </summary>
        public AssetBundle AssetBundle { get; private set; }
    }
}
