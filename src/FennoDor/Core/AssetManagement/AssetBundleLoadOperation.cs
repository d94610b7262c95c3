namespace FennoDor.Core.AssetManagement
{
    /// <summary>
    /// A load in progress. AssetBundleManager calls Update every frame until it returns false.
    /// </summary>
    public abstract class AssetBundleLoadOperation
    {
        /// <summary>
        /// Advances the load; returns true while it still needs to be updated.
        /// </summary>
        public abstract bool Update();

        /// <summary>
        /// Whether the load has finished, successfully or not.
        /// </summary>
        public abstract bool IsDone();

        /// <summary>
        /// Progress of the load from 0 to 1.
        /// </summary>
        public abstract float Progress { get; }
    }
}
