using Daltavio.Processes;

namespace WorldBuilder.AssetManagment
{
    /// <summary>
    /// Loads the object of one asset; each provider subclasses it with its own way of loading.
    /// </summary>
    public abstract class LoadAssetProcessBase : Process
    {
        protected Asset m_Asset;

        /// <summary>
        /// The object the process loaded, set by the subclass before it reports success.
        /// </summary>
        public object LoadedObject { get; protected set; }

        public void SetAsset(Asset asset)
        {
            m_Asset = asset;
        }
    }
}
