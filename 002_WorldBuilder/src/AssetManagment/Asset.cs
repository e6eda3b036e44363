using System;
using Daltavio.Processes;
using UnityEngine;
using UnityEngine.Events;
using WorldBuilder.Plugins;
using Process = Daltavio.Processes.Process;

namespace WorldBuilder.AssetManagment
{
    /// <summary>
    /// Pairs an asset's metadata and provider with a lazily loaded object.
    /// </summary>
    public class Asset
    {
        /// <summary>
        /// The associated provider for this Asset 
        /// </summary>
        private IAssetsProvider m_Provider;
        public IAssetsProvider Provider => m_Provider;
        private AssetMetaData m_MetaData;
        public AssetMetaData MetaData => m_MetaData;
        private bool m_IsLoaded = false;
        /// <summary>
        /// Notifies listeners when the object has been loaded
        /// </summary>
        public event Action<Asset> OnAssetLoaded;
        private string m_LocalAssetPath;
        public string LocalAssetPath => m_LocalAssetPath;
        private bool m_IsDownloaded = false;
        /// <summary>
        /// The generic object associated with this asset, we are using object here because we can't use UnityEngine.Object if we move WorldBuilder into external projects (like for the editor or DaltavioProductionTool)
        /// </summary>
        private object m_Object;
        public object GetObject() => m_Object;

        private Action<Asset> m_DeleteFunction;
        private Action<Asset> m_OpenEditWindowFunction;
        /// <summary>
        /// The associated load process for this particular Asset
        /// </summary>
        private LoadAssetProcessBase m_LoadProcess;

        private Action<Asset> OnAssetDownloaded;

        public Asset(AssetMetaData metaData, IAssetsProvider provider, LoadAssetProcessBase loadProcess, string localAssetPath)
        {
            m_MetaData = metaData;
            m_Provider = provider;
            m_LoadProcess = loadProcess;
            m_LocalAssetPath = localAssetPath;
        }

        /// <summary>
        /// Whether the asset has been loaded into the instance
        /// </summary>
        public bool IsLoaded => m_IsLoaded;

        /// <summary>
        /// Executes the load process
        /// </summary>
        public void Load()
        {
            // Don't load if already loaded
            if (m_IsLoaded) return;

            // Fail fast if null load process
            if (m_LoadProcess == null) return;

            // Fail fast if load process is running
            if (m_LoadProcess.Status != Process.ProcessStatus.ToDo) return;
            
            // Set ourselves so that we can access it in the process
            m_LoadProcess.SetAsset(this);

            // Run the load process and store the loaded object once finished
            m_LoadProcess.onFinished += (status) =>
            {
                if (status == Process.ProcessStatus.Success)
                {
                    m_Object = m_LoadProcess.LoadedObject;
                    m_IsLoaded = true;
                    OnAssetLoaded?.Invoke(this);
                }
            };

            m_LoadProcess.Start();
        }
    }
}
