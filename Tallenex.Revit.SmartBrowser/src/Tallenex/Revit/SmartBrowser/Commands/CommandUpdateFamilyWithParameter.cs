/*
 * Runs as a Revit external command that passes its command data, message and element set to a new
 * Core with the action "UpdateFamily" and an empty parameter, and reports the command as available
 * in every context.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tallenex.Revit.SmartBrowser.Core;

namespace Tallenex.Revit.SmartBrowser.Commands
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]

    class CommandUpdateFamilyWithParameter : IExternalCommand, IExternalCommandAvailability
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            Core.Core core = new Core.Core();
            core.commandData = commandData;
            core.message = message;
            core.elements = elements;
            core.action = "UpdateFamily";
            core.actionParam = "";
            core.Start();
            // Start may have changed the message, and copying it back through the ref parameter
            // passes it on to Revit.
            message = core.message;

            return core.Result;
        }

        public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            return true;
        }
    }
}
