/*
 * Opens the help page in a browser, using the component's EHelpUrl parameter when set and a fixed
 * help address otherwise.
 */
using System.Windows.Forms;
using Autodesk.Revit.UI;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Tallenex.Gui.Controls;

namespace Tallenex.Revit.SmartBrowser.Commands
{
	[TransactionAttribute(TransactionMode.ReadOnly)]
	[JournalingAttribute(JournalingMode.NoCommandData)]
    public class EHelpWeb : IExternalCommand
    {
		#region IExternalCommand Members
		public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
		{
			HttpLinkLauncher.OpenLink(GetHelpURL());
			return Result.Succeeded;
		}

		public static string GetHelpURL()
		{
			// Only null falls back to the default address; an empty parameter value is returned as
			// is.
			if (CurrentComponent.Component.Parameters.GetValue("EHelpUrl") != null)
			{
				return CurrentComponent.Component.Parameters.GetValue("EHelpUrl");
			}

			return "http://www.product-help.example/getting-started.html";
		}

		#endregion
	}
}
