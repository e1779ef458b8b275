namespace Tallenex.Revit.LE.Extentions.Migrate2013.SheetDimensionManager.WorkShop
{
    using System.ComponentModel;

    /// <summary>
    /// Frame dimension type
    /// </summary>
    public enum FrameDimensionType
    {
        /// <summary>
        /// Frame horizontal dim type
        /// </summary>
        [Description("Frame: horizontal")]
        Horizontal = 1,

        /// <summary>
        /// Frame vertical dim type
        /// </summary>
        [Description("Frame: vertical")]
        Vertical = 2,

        /// <summary>
        /// Studs dim type
        /// </summary>
        [Description("Studs")]
        Studs = 3,

        /// <summary>
        /// Noggings dim type
        /// </summary>
        [Description("Noggings")]
        Nogging = 4,
    }
}
