/*
 * Revit command that hands all its work to Core with the action "CommandLicenseFileLocation",
 * which opens the license location dialog. It then returns Core's result and message.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using Tallenex.Revit.LE.NetworkLicense.ExtentionFunctions;
using Tallenex.Revit.LE.NetworkLicense.Classes;
using Tallenex.Revit.LE.NetworkLicense.Forms;


namespace Tallenex.Revit.LE.NetworkLicense.Commands
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class CommandLicenseFileLocation : IExternalCommand, IExternalCommandAvailability
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            // The action string must match a case label in Core.Start exactly; an unmatched string
            // runs nothing and leaves the result Failed.
            Core.Core core =
            new Core.Core()
            {
                commandData = commandData,
                message = message,
                elements = elements,
                action = "CommandLicenseFileLocation",
                actionParam = ""
            };
            core.Start();
            // Core holds its own copy of the message, so it is copied back into the ref parameter
            // for Revit.
            message = core.message;
            return core.Result;
        }

        public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            // Availability is unconditional, so the button stays enabled even with no document
            // open.
            return true;
        }
    }

}
