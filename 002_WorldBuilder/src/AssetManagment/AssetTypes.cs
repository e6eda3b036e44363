/*
 * Asset kinds. Metadata JSON may give them by number, where Material is 1.
 */
namespace WorldBuilder.AssetManagment
{
    public enum AssetTypes
    {
        Model,
        Material,
        Text
    }
}
