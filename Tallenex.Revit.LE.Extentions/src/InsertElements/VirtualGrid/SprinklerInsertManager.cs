namespace Tallenex.Revit.LE.Extentions.InsertElements.VirtualGrid
{
    /// <summary>
    /// Places sprinklers on the points of a virtual grid, the way air terminals are placed.
    /// </summary>
    public class SprinklerInsertManager : DiffuserInsertManager
    {
    }
}
