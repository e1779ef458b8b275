/*
 * Shows the load-settings dialog modally and turns how it closes into a Revit command result, so
 * only an OK close counts as success.
 */
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using System.Windows.Forms;
using Tallenex.Revit.SmartBrowser.Forms;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.ApplicationServices;
namespace Tallenex.Revit.SmartBrowser.ExternalCommands
{
    public class ExternalCommandSubCategoriesDataLoadConfiguration
    {
        internal static Result AGAExecute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            LoadSettingsForm _form = new LoadSettingsForm();
            DialogResult dsl = _form.ShowDialog();
            // Any other close, such as Cancel or the window's close box, falls through to
            // Cancelled.
            if (dsl == DialogResult.OK)
            {
                return Result.Succeeded;
            }
            else
            {
                return Result.Cancelled;
            }
        }
    }
}
