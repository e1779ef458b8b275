namespace Tallenex.Revit.LE.Extentions.Migrate2013.SheetDimensionManager.WorkShop
{
    /// <summary>
    /// How an assembly sheet is numbered (a setting kept with the sheet item; no kind is named by
    /// the code yet).
    /// </summary>
    public enum AssemblyViewSheetNumberType
    {
    }
}
