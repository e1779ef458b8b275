/*
 * Runs the family browser command by handing Revit's command data and the action name
 * "FamilyBrowser" to Core, then returning Core's message and result to Revit. Automatic
 * transaction mode makes Revit wrap the run in a transaction.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tallenex.Revit.LE.Extentions.Common;

namespace Tallenex.Revit.SmartBrowser.Commands
{
    [Transaction(TransactionMode.Automatic), Regeneration(RegenerationOption.Manual)]
    public class CommandFamilyBrowser : IExternalCommand, IExternalCommandAvailability
    {
        /// <summary>
        /// Revit's ref message is copied into Core before Start and copied back after it, so Core
        /// can set the text Revit shows on failure.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            Core.Core core = new Core.Core();

            core.commandData = commandData;
            core.message = message;
            core.elements = elements;
            core.action = "FamilyBrowser";
            core.actionParam = "";

            core.Start();
            message = core.message;

            return core.Result;
        }

        public bool IsCommandAvailable(
            UIApplication applicationData, CategorySet selectedCategories)
        {
            // The command is offered in every context, whatever the selection.
            return true;
        }
    }
}
