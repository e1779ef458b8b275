namespace Tallenex.Revit.Menu
{
    /// <summary>
    /// A line between entries.
    /// </summary>
    public class Separator : MenuEntry
    {
    }
}
