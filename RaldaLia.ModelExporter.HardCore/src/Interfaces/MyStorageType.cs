namespace RaldaLia.ModelExporter.HardCore.Interfaces
{
    /// <summary>
    /// The storage kind of a parameter value; None is zero, the enum's default.
    /// </summary>
    public enum MyStorageType
    {
        None = 0,
        Int = 1,
        // The name the Revit core (014) uses; the values match the host's storage types.
        Integer = 1,
        Double = 2,
        String = 3,
        ElementId = 4
    }
}
