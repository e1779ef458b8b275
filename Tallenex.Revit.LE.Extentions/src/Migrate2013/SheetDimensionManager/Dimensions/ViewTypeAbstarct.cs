namespace Tallenex.Revit.LE.Extentions.Migrate2013.SheetDimensionManager.Dimensions
{
    /// <summary>
    /// The side an assembly view looks at, with opposite sides taken together.
    /// </summary>
    public enum ViewTypeAbstarct
    {
        TopBottom,
        FrontBack,
        LeftRight
    }
}
