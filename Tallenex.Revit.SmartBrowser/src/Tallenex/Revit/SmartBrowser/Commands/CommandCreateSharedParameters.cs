/*
 * Runs the CreateSharedParameters action through Core. Revit's command data, message and elements
 * are handed to a new Core, Start runs it, and Core's message and Result are returned to Revit.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;

namespace Tallenex.Revit.SmartBrowser.Commands
{
    /// <summary>
    /// Creates shared parameters of a shared parameter file for chosen categories (Core's
    /// "CreateSharedParameters").
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class CommandCreateSharedParameters : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, Autodesk.Revit.DB.ElementSet elements)
        {
            Core.Core core = new Core.Core();
            core.commandData = commandData;
            core.message = message;
            core.elements = elements;
            core.action = "CreateSharedParameters";
            core.actionParam = "";

            core.Start();

            // message is a ref parameter, so copying it back after Start is what hands any text
            // Core set to Revit.
            message = core.message;
            return core.Result;
        }
    }
}
