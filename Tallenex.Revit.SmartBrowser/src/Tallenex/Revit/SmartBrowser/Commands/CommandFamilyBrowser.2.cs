/*
 * A Revit external command that hands all its work to Core. It fills a new Core with the command
 * data, the incoming message, the element set and the action name "FamilyBrowser", then calls
 * Start. Afterwards it copies Core's message back and returns Core's Result. Revit wraps this
 * command in an automatic transaction, and IsCommandAvailable always returns true, so the command
 * is offered in every context.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tallenex.Revit.SmartBrowser;
using Tallenex.Revit.SmartBrowser.Core;
namespace Tallenex.Revit.SmartBrowser.Commands {
    /// <summary>
    /// Command for Family Browser
    /// </summary>
    [Transaction(Autodesk.Revit.Attributes.TransactionMode.Automatic)]
    [Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Automatic)]
    public class CommandFamilyBrowser : Autodesk.Revit.UI.IExternalCommand, Autodesk.Revit.UI.IExternalCommandAvailability {
        //Constructor
        public CommandFamilyBrowser() {

        }
        //Execute external Command
        public Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData, ref string message, Autodesk.Revit.DB.ElementSet elements) {
            Core.Core CoreBot = new Core.Core();
            CoreBot.commandData = commandData;
            CoreBot.message = message;
            CoreBot.elements = elements;
            CoreBot.action = "FamilyBrowser";
            CoreBot.actionParam = "";
            CoreBot.Start();
            // Writes back through the ref parameter so any text Core put in message reaches Revit.
            message = CoreBot.message;
            return CoreBot.Result;
        }
        //External Command Availability
        public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories) {
            return true;
        }
    }
}
