/*
 * Closes the family browser and DWF viewer forms, then shows the general configuration form
 * modally. It reports success once that dialog is dismissed, whatever the user chose in it.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tallenex.Revit.SmartBrowser.Applications;
using Tallenex.Revit.SmartBrowser.Forms;

using Tallenex.Products.Licence;

namespace Tallenex.Revit.SmartBrowser.ExternalCommands
{
    public class ExternalCommandGeneralConfiguration
    {
        public static Result AGAExecute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
           
                // Both modeless forms are shut before the modal dialog opens, so neither stays
                // open beside it.
                Utilities.FamilyBrowserFormShutDown();
                Utilities.DWFViewerFormShutDown();
                GeneralConfigurationForm AGAForm = new GeneralConfigurationForm(commandData);
                AGAForm.ShowDialog();
                return Result.Succeeded;
        }
    }
}
