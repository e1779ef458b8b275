namespace Tallenex.Revit.LE.Extentions.Common.Enums
{
    /// <summary>
    /// How the element browser loads the schedulable fields of a category: Partial loads only
    /// the fields of the selected parameters.
    /// </summary>
    public enum Modify2LoadOptions
    {
        Undefined,
        Partial
    }
}
