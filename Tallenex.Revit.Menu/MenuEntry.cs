namespace Tallenex.Revit.Menu
{
    /// <summary>
    /// An entry of a panel or of a drop-down button: a Command, a DropDownButton or a Separator.
    /// </summary>
    public abstract class MenuEntry
    {
    }
}
