/*
 * Revit ribbon command that passes its command data, message and element set to a Core instance
 * with the action name "CommandCheckForFreeLicense" and an empty action parameter, runs it, and
 * returns Core's result and message to Revit. The availability check returns true, so the command
 * can run in every context, even when no document is open.
 */
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.Attributes;
using Tallenex.Revit.LE.NetworkLicense.Core;

namespace Tallenex.Revit.LE.NetworkLicense.Commands
{
    [TransactionAttribute(TransactionMode.Manual)]
    [RegenerationAttribute(RegenerationOption.Manual)]

    public class CommandCheckForFreeLicense : IExternalCommand, IExternalCommandAvailability
    {

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            // A new Core is created for each run, so no state is carried over from earlier runs.
            Tallenex.Revit.LE.NetworkLicense.Core.Core c = new Tallenex.Revit.LE.NetworkLicense.Core.Core();
            c.commandData = commandData;
            c.message = message;
            c.elements = elements;
            c.action = "CommandCheckForFreeLicense";
            c.actionParam = "";

            c.Start();
            // The message is copied back so that Revit can show any text Core set when the result
            // is not success.
            message = c.message;

            return c.Result;
        }

        public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            return true;
        }
    }
}
