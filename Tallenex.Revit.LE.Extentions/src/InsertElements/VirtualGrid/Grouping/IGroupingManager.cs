namespace Tallenex.Revit.LE.Extentions.InsertElements.VirtualGrid.Grouping
{
    /// <summary>
    /// Finds the elements of a group (the managers share no member yet).
    /// </summary>
    public interface IGroupingManager
    {
    }
}
