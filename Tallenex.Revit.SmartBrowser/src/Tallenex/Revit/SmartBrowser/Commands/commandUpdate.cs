/*
 * Opens the product's update page in a browser, using a read-only transaction. GetUpdateURL is
 * static, so other code can ask for the same address. It prefers a component parameter and
 * otherwise picks one of two fixed pages by edition.
 */
using Tallenex.Gui.Controls;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tallenex.Revit.SmartBrowser;
using Microsoft.Win32;
using Tallenex.Revit.SmartBrowser.Applications;

namespace Tallenex.Revit.SmartBrowser.Commands
{
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.ReadOnly), Autodesk.Revit.Attributes.Journaling(Autodesk.Revit.Attributes.JournalingMode.UsingCommandData)]
    public class commandUpdate : IExternalCommand
    {
        #region IExternalCommand Members  

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            // The command never reports failure; whatever the launcher does, the result is
            // Succeeded.
            HttpLinkLauncher.OpenLink(GetUpdateURL());
            return Result.Succeeded;
        }

        public static string GetUpdateURL()
        {
			// A configured UpdateUrl parameter takes precedence over the built-in pages; it is
			// read a second time to produce the return value.
			if (CurrentComponent.Component.Parameters.GetValue("UpdateUrl") != null)
			{
				return CurrentComponent.Component.Parameters.GetValue("UpdateUrl");
			}
			else
			{
				// Without that parameter, the Pro flag chooses between the two fixed download
				// pages.
				if (StartUp.Pro)
				{
					return "http://www.product-downloads.example/Smart-Browser-PRO-download-page-001/";
				}
				else
				{
					return "http://www.product-downloads.example/Smart-Browser-download-page/";
				}
			}
        }

        #endregion

        
    }
}
