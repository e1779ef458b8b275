/*
 * Closes the family browser and DWF viewer forms, then opens the browser options dialog as a modal
 * window and reports success to Revit however the dialog is closed. The company section is added
 * only when the startup settings do not hide it.
 */
using System.Web;
using System.Windows.Forms;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.Utilities;
using System.ServiceModel;
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tallenex.Mui;
using Tallenex.Revit.SmartBrowser.Applications;
using Tallenex.Revit.SmartBrowser.Forms;
using Tallenex.Revit.SmartBrowser.XMLDataClases;

namespace Tallenex.Revit.SmartBrowser.ExternalCommands
{
    public class ExternalCommandBrowserOptions
    {
        public static Autodesk.Revit.UI.Result AGAExecute(Autodesk.Revit.UI.ExternalCommandData commandData, ref string message, Autodesk.Revit.DB.ElementSet elements)
        {
            Utilities.FamilyBrowserFormShutDown();
            Utilities.DWFViewerFormShutDown();

            FormBrowserOptions formBrowserOptions = new FormBrowserOptions(commandData);
            formBrowserOptions.InitializeBrowserOptions();
            // The company section is built after the general options and before ShowDialog. When
            // HideCompanyTab is true it is never built at all.
            if (!StartUp.HideCompanyTab)
                formBrowserOptions.InitializeBrowserOptionsCompany();
            formBrowserOptions.ShowDialog();
            return Autodesk.Revit.UI.Result.Succeeded;
        }
    }
}
