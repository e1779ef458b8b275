/*
 * Command that opens the help page for this add-in in a browser through HttpLinkLauncher.
 * GetHelpURL uses the component parameter "EHelpUrl" when it has a value and otherwise falls back
 * to a built-in address. The command never touches the model and always reports success.
 */
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.Attributes;
using Tallenex.Gui.Controls;

namespace Tallenex.Revit.LE.NetworkLicense.Commands
{
    [JournalingAttribute(JournalingMode.NoCommandData)]
    [TransactionAttribute(TransactionMode.ReadOnly)]

    public class EHelpWeb : IExternalCommand
    {

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            Tallenex.Gui.Controls.HttpLinkLauncher.OpenLink(GetHelpURL());

            return Result.Succeeded;
        }


        public static string GetHelpURL()
        {
            // A null value means the parameter is missing, which selects the fallback address; the
            // first access to CurrentComponent runs its static constructor, which throws if the
            // component cannot be resolved.
            if (CurrentComponent.Component.Parameters.GetValue("EHelpUrl") != null)
            {
                return CurrentComponent.Component.Parameters.GetValue("EHelpUrl");
            }
            return "http://help.vendor.example/network-licence/e-help-1101-100824/";
        }
    }
}
