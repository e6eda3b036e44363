namespace WorldBuilder.Core.Components
{
    /// <summary>
    /// How a placed object behaves in XR: no collision, picked up by hand, or stood on and
    /// teleported to.
    /// </summary>
    public enum VisualObjectTypes
    {
        Ghost,
        Grabbable,
        SolidAndTeleport
    }
}
