/*
 * Revit external command that always reports itself available and hands execution to the shared
 * Core with the action "CreateSubCategory" and an empty parameter.
 */
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Tallenex.Revit.SmartBrowser.Commands
{
    [Regeneration(RegenerationOption.Manual)]
    [Transaction(TransactionMode.Manual)]
    public class CommandCreateSubCategory : IExternalCommand, IExternalCommandAvailability
    {
        /// <summary>
        /// The main Execute method (inherited from IExternalCommand) must be public
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            var core = new Tallenex.Revit.SmartBrowser.Core.Core();
            core.commandData = commandData;
            core.message = message;
            core.elements = elements;
            core.action = "CreateSubCategory";
            core.actionParam = "";
            core.Start();

            // Core may change the message, so it is copied back to Revit's ref parameter along
            // with Core's result.
            message = core.message;
            return core.Result;
        }

        public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            return true;
        }
    }
}
