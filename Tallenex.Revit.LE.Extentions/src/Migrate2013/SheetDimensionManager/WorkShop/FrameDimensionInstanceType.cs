namespace Tallenex.Revit.LE.Extentions.Migrate2013.SheetDimensionManager.WorkShop
{
    /// <summary>
    /// The kind of a placed frame dimension (kept with it; no kind is named by the code yet).
    /// </summary>
    public enum FrameDimensionInstanceType
    {
    }
}
