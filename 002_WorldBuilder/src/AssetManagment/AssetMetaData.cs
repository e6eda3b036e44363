/*
 * Holds an asset's id, type, origin, name, description, icon and thumbnails in forms both Unity
 * serialization and Json.NET can store: the Guid as a string, the icon as PNG bytes, and the
 * thumbnails as two parallel lists of bytes and types. Before either serializer writes,
 * OnBeforeSerialize refreshes these stored forms from the live values. After either reads,
 * OnAfterDeserialize parses the Guid back and rebuilds the textures through LoadIconAndThumbnails.
 */
using Newtonsoft.Json;
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

using static WorldBuilder.AssetManagment.Thumbnail;

namespace WorldBuilder.AssetManagment
{
    [Serializable]
    public class AssetMetaData : ISerializationCallbackReceiver
    {
        /// <summary>
        /// Stored text form of m_Id. OnAfterDeserialize passes it to new Guid, which throws if it
        /// is null or not a valid Guid string.
        /// </summary>
        [JsonProperty, SerializeField] private string m_IdString;

        private Guid m_Id;
        [JsonIgnore]
        public Guid Id => m_Id;

        [JsonProperty, SerializeField] private AssetTypes m_AssetType;
        [JsonIgnore]
        public AssetTypes AssetType => m_AssetType;

        [JsonProperty] private AssetOrigin m_Origin = new AssetOrigin();
        [JsonIgnore]
        public AssetOrigin Origin => m_Origin;

        /// <summary>
        /// Name of asset
        /// </summary>
        [JsonProperty, SerializeField] private string m_Name;
        [JsonIgnore]
        public string Name => m_Name;

        /// <summary>
        /// Description of Asset
        /// </summary>
        [JsonProperty, SerializeField] private string m_Description;

        /// <summary>
        /// A texture2D icon for this asset
        /// </summary>
        [JsonProperty, SerializeField] private byte[] m_IconRaw;
        /// <summary>
        /// Runtime form of the icon, rebuilt from m_IconRaw and never serialized directly.
        /// </summary>
        private Texture2D m_Icon;

        /// <summary>
        /// Array of Thumbnails associated to the Asset
        /// </summary>
        [JsonProperty] private List<byte[]> m_ThumbnailsSerialized = new List<byte[]>();
        /// <summary>
        /// Parallel to m_ThumbnailsSerialized: entry i is the type of the thumbnail whose bytes are
        /// at index i.
        /// </summary>
        [JsonProperty] private List<ThumbnailType> m_ThumbnailTypesSerialized = new List<ThumbnailType>();
        private List<Thumbnail> m_Thumbnails;

        /// <summary>
        /// Saves serialized data on value change
        /// </summary>
        public void OnBeforeSerialize()
        {
            // Id
            m_IdString = m_Id.ToString();

            // Icon
            m_IconRaw = m_Icon == null ? null : m_Icon.EncodeToPNG();

            // Thumbnails and types
            m_ThumbnailsSerialized.Clear();
            m_ThumbnailTypesSerialized.Clear();
            if (m_Thumbnails != null)
            {
                foreach (var thumbnail in m_Thumbnails)
                {
                    m_ThumbnailsSerialized.Add(thumbnail.GetThumbnailAsByteArray());
                    m_ThumbnailTypesSerialized.Add(thumbnail.Type);
                }
            }
        }

        /// <summary>
        /// Json.NET calls this before writing, so JSON output gets the same refreshed fields that
        /// Unity's serializer gets through OnBeforeSerialize.
        /// </summary>
        [OnSerializing]
        internal void OnSerializingMethod(StreamingContext context)
        {
            OnBeforeSerialize();
        }

        /// <summary>
        /// Loads any serialized values if necessary
        /// </summary>
        public void OnAfterDeserialize()
        {
            // Id
            m_Id = new Guid(m_IdString);

            LoadIconAndThumbnails();
        }

        /// <summary>
        /// Json.NET calls this after reading, so JSON loads parse the Guid and rebuild textures
        /// just like Unity loads do.
        /// </summary>
        [OnDeserialized]
        internal void OnDeserializedMethod(StreamingContext context)
        {
            OnAfterDeserialize();
        }

        public void LoadIconAndThumbnails()
        {
            // Icon
            if (m_IconRaw != null && m_IconRaw.Length > 0)
            {
                // The 2x2 size is only a starting point, because LoadImage resizes the texture to
                // the decoded image's dimensions.
                m_Icon = new Texture2D(2, 2);
                m_Icon.LoadImage(m_IconRaw);
            }
            else
            {
                m_Icon = null;
            }

            // Thumbnails and types
            if (m_Thumbnails != null)
            {
                // Drops earlier thumbnails so that calling this again does not duplicate entries.
                m_Thumbnails.Clear();
                m_Thumbnails = null;
            }

            // Only the types list decides whether thumbnails exist; when it is empty, m_Thumbnails
            // stays null.
            if (m_ThumbnailTypesSerialized != null && m_ThumbnailTypesSerialized.Count > 0)
            {
                m_Thumbnails = new List<Thumbnail>();
                for (int i = 0; i < m_ThumbnailTypesSerialized.Count; i++)
                {
                    var type = m_ThumbnailTypesSerialized[i];
                    // Stops once the byte list runs out. For example, 3 types and 2 byte arrays
                    // give 2 thumbnails, and byte arrays beyond the type count are ignored.
                    if ((m_ThumbnailsSerialized.Count - 1) < i) break;
                    var thumbnail = ThumbnailDeserialized(type, m_ThumbnailsSerialized[i]);
                    m_Thumbnails.Add(thumbnail);
                }
            }
        }
    }
}
