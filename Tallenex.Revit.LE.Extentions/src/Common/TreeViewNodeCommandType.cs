namespace Tallenex.Revit.LE.Extentions.Common
{
    /// <summary>
    /// The kind of a command a browser tree node carries.
    /// </summary>
    public enum TreeViewNodeCommandType
    {
    }
}
