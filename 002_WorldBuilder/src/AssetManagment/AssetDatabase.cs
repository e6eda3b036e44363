using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using WorldBuilder.Plugins;
using static WorldBuilder.AssetManagment.IAssetDatabase;

namespace WorldBuilder.AssetManagment
{
    /// <summary>
    /// This Asset Database should just be a bunch of local searches
    /// </summary>
    public class AssetDatabase : MonoBehaviour, IAssetDatabase
    {
        /// <summary>
        /// The first instance to wake wins.
        /// </summary>
        public static AssetDatabase Instance { get; private set; }
        private List<Asset> m_Assets = new List<Asset>();
        private bool m_IsDirty = false;

        private void Awake()
        {
            // Assign instance if none
            if (Instance == null) Instance = this;
        }

        /// <summary>
        /// Unity method - clear instance singleton
        /// </summary>
        private void OnDestroy()
        {
            // Clean up instance if it's this one
            if (Instance == this) Instance = null;
        }

        public void AddAsset(Asset asset)
        {
            // Fail fast if null
            if (asset == null) return;

            // Don't add if we already have the reference
            if(!m_Assets.Contains(asset))
            {
                // Now we check that no assets have the same guid
                if(!m_Assets.Any(entry => entry.MetaData.Id == asset.MetaData.Id))
                {
                    m_Assets.Add(asset);
                    m_IsDirty = true;
                }
            }
            else
            {
                // Logged only for the same reference, not for a different asset sharing a guid.
                Debug.Log("Skipped adding");
            }
        }

        public void RemoveAsset(Asset asset)
        {
            // Fail fast if null
            if (asset == null) return;

            m_Assets.Remove(asset);
            // Marked dirty even if the asset was not in the list.
            m_IsDirty = true;
        }

        /// <summary>
        /// Linear scan; returns the first match or null.
        /// </summary>
        public Asset Search(Guid id)
        {
            foreach (var asset in m_Assets)
            {
                if (asset.MetaData.Id == id) return asset;
            }

            return null;
        }

        /// <summary>
        /// Finds assets in our database that matches the given filter
        /// </summary>
        /// <param name="types">Required field for asset types in results </param>
        /// <param name="searchTerm">optional search term to filter on, will then be searched by the <see cref="SearchOptions"/> </param>
        /// <param name="providers">optional providers to filter by</param>
        /// <param name="options">search option, defaults to <see cref="SearchOptions.Name"/></param>
        public List<Asset> Search(List<AssetTypes> types, string searchTerm = null, List<IAssetsProvider> providers = null, SearchOptions options = SearchOptions.Name)
        {
            var results = new List<Asset>();

            // Change our search term to lower so we can compare properly
            if (searchTerm != null) searchTerm = searchTerm.ToLower();

            // First filter the list down to the assets we support right now
            foreach(var info in m_Assets)
            {
                // Check that the Provider is one of the options acceptable
                if (providers != null && !providers.Contains(info.Provider)) continue;

                // Check that the asset type is the same
                if (!types.Contains(info.MetaData.AssetType)) continue;

                // Now depending on our search type, if we didn't add the result to "results" then that means the search term defined
                // in the search options parameter wasn't a match
                switch(options)
                {
                    case SearchOptions.Name:
                        // A null name or creator on a stored asset throws here when a term is
                        // given.
                        if (searchTerm != null && !info.MetaData.Name.ToLower().Contains(searchTerm)) continue;
                        break;
                    case SearchOptions.OriginCreator:
                        if (searchTerm != null && !info.MetaData.Origin.Creator.ToLower().Contains(searchTerm)) continue;
                        break;
                }

                // Unknown options values do no term filtering.
                results.Add(info);
            }

            return results;
        }

        public bool IsDirty()
        {
            return m_IsDirty;
        }

        public void SetIsDirty(bool value)
        {
            m_IsDirty = value;
        }
    }
}
