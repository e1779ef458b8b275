using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Tallenex.Revit.SmartBrowser.ExternalCommands
{
    /// <summary>
    /// Open and modify families: the family modification screen, where a library or a saved job
    /// is chosen and its families are opened and changed.
    /// </summary>
    public class ExternalCommandOpenAndModifyFamilies
    {
        public static Result AGAExecute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            return ExternalCommandModifyFamilies.ModifyFamilies(commandData, ref message, elements);
        }
    }
}
