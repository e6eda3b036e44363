using System;
using System.Collections.Generic;
using WorldBuilder.Plugins;

namespace WorldBuilder.AssetManagment
{
    /// <summary>
    /// Local searches over the assets that a session knows.
    /// </summary>
    public interface IAssetDatabase
    {
        /// <summary>
        /// What a search term is matched against.
        /// </summary>
        public enum SearchOptions
        {
            Name,
            OriginCreator
        }

        void AddAsset(Asset asset);
        void RemoveAsset(Asset asset);
        Asset Search(Guid id);
        List<Asset> Search(List<AssetTypes> types, string searchTerm = null, List<IAssetsProvider> providers = null, SearchOptions options = SearchOptions.Name);
        bool IsDirty();
        void SetIsDirty(bool value);
    }
}
