namespace Tallenex.Revit.LE.Extentions.Utilities.InterferenceCheck.Enums
{
    /// <summary>
    /// Inserted family types
    /// </summary>
    public enum InsertFamilyType
    {
        /// <summary>
        /// Line insert family
        /// </summary>
        Line = 1,
        /// <summary>
        /// Point insert family
        /// </summary>
        Point = 0
    }
}
