using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using WorldBuilder.AssetManagment;

namespace WorldBuilder.Core.Components
{
    /// <summary>
    /// A scene object's saved data. Only [JsonProperty] members are saved; the loading code fills
    /// the component from its JSON, then calls AfterDeserialization.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public abstract class DataComponentBase : MonoBehaviour
    {
        /// <summary>
        /// Set by the loading code: true where objects are loaded to be used in XR.
        /// </summary>
        public bool LoadShallowAssets { get; set; }

        /// <summary>
        /// The GUIDs of the assets this component uses.
        /// </summary>
        public abstract List<string> GetAssetReferences();

        public abstract void AfterDeserialization();

        /// <summary>
        /// The asset of that GUID in the AssetDatabase, loaded, its object as T; null when there is
        /// no such asset or its object is not a T.
        /// </summary>
        protected T GetObjectFromAssetGuid<T>(string guid) where T : class
        {
            var asset = AssetDatabase.Instance?.Search(Guid.Parse(guid));
            if (asset == null) return null;

            asset.Load();
            return asset.GetObject() as T;
        }
    }
}
