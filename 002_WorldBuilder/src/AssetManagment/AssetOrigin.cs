using Newtonsoft.Json;

namespace WorldBuilder.AssetManagment
{
    /// <summary>
    /// Where an asset comes from; saved inside its metadata.
    /// </summary>
    public class AssetOrigin
    {
        [JsonProperty] private string m_Creator;
        [JsonIgnore]
        public string Creator => m_Creator;
    }
}
