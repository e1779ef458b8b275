namespace Tallenex.Revit.LE.Extentions.Common.StorageClasses
{
    /// <summary>
    /// The cross-section of a pipe or duct to insert.
    /// </summary>
    public enum Shape
    {
        Undefined,
        Rectangular,
        Round,
        Oval
    }
}
