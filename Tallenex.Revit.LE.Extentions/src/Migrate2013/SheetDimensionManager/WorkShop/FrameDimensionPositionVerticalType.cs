namespace Tallenex.Revit.LE.Extentions.Migrate2013.SheetDimensionManager.WorkShop
{
    using System.ComponentModel;

    /// <summary>
    /// Frame dimension position vertical type
    /// </summary>
    public enum FrameDimensionPositionVerticalType
    {
        /// <summary>
        /// Top dim type
        /// </summary>
        [Description("Top")]
        Top = 1,

        /// <summary>
        /// Bottom dim type
        /// </summary>
        [Description("Bottom")]
        Bottom = 2,
    }
}
