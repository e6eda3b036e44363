namespace WorldBuilder.Plugins
{
    /// <summary>
    /// A plug-in that provides assets.
    /// </summary>
    public interface IAssetsProvider
    {
    }
}
