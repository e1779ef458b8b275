/*
 * Runs the "InternalFamilyBrowser" action through Core. It sets Core's command data, message,
 * element set and action name, calls Start, then returns Core's message and Result to Revit. The
 * transaction mode is Manual, so Revit opens no transaction for this command, and any change to
 * the document has to happen inside a transaction that the called code starts itself.
 * IsCommandAvailable always returns true.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tallenex.Revit.SmartBrowser.Core;
namespace Tallenex.Revit.SmartBrowser.Commands {
    /// <summary>
    /// Command for Family Browser (Internal)
    /// </summary>
    [Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    [Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Automatic)]
    public class CommandInternalSmartBrowser : Autodesk.Revit.UI.IExternalCommand, Autodesk.Revit.UI.IExternalCommandAvailability {
        //Constructor
        public CommandInternalSmartBrowser() {

        }
        //Execute external Command
        public Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData, ref string message, Autodesk.Revit.DB.ElementSet elements) {
            Core.Core CoreBot = new Core.Core();
            CoreBot.commandData = commandData;
            CoreBot.message = message;
            CoreBot.elements = elements;
            CoreBot.action = "InternalFamilyBrowser";
            CoreBot.actionParam = "";
            CoreBot.Start();
            // Copies Core's message back through the ref parameter so Revit gets any text that
            // Core set.
            message = CoreBot.message;
            return CoreBot.Result;
        }
        //External Command Availability
        public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories) {
            return true;
        }
    }
}
