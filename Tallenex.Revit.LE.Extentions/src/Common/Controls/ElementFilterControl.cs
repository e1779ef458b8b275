namespace Tallenex.Revit.LE.Extentions.Common.Controls
{
    /// <summary>
    /// The filter control of the older configuration form.
    /// </summary>
    public class ElementFilterControl : ElementFilterControlModify2
    {
    }
}
