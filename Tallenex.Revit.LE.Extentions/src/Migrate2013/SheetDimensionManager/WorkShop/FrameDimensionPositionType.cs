namespace Tallenex.Revit.LE.Extentions.Migrate2013.SheetDimensionManager.WorkShop
{
    using System.ComponentModel;

    /// <summary>
    /// Frame dimension position type
    /// </summary>
    public enum FrameDimensionPositionType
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

        /// <summary>
        /// Left dim type
        /// </summary>
        [Description("Left")]
        Left = 3,

        /// <summary>
        /// Right dim type
        /// </summary>
        [Description("Right")]
        Right = 4,
    }
}
