namespace Tallenex.Revit.LE.Extentions.Migrate2013.SheetDimensionManager
{
    /// <summary>
    /// A group of settings shown under its name in the sheet and dimension settings window.
    /// </summary>
    public interface IRuleParameterExtendedProvider
    {
        string GroupName { get; set; }
        bool IsVisible { get; set; }
    }
}
