/*
 * Wraps a Revit ExternalCommandData reference in a single public field.
 */
namespace Tallenex.Revit.LorroZo.Common.Controls.Modify3.Classes
{
    using Autodesk.Revit.UI;

    public class WrapedCommandData
    {
        public ExternalCommandData commandData;
    }
}
