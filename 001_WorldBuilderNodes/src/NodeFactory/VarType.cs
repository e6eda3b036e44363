namespace NodeFactory
{
    /// <summary>
    /// The kind of value a port carries; Flow ports pass execution rather than a value.
    /// </summary>
    public enum VarType
    {
        Flow,
        Float,
        Bool,
        String,
        Vector3,
        Vector4,
        Color,
        GameObject
    }
}
