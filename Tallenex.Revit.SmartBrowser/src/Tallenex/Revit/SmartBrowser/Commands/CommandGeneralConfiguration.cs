/*
 * A Revit external command that passes its call data to a new Core object with the action name
 * CommandGeneralConfiguration, runs Core.Start, and returns Core's result and message.
 * IsCommandAvailable always returns true, so Revit offers the command in every context.
 */
using System.Xml.Serialization;




using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;

using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI.Selection;

using Tallenex.Gui.Forms;

using Tallenex.Revit.SmartBrowser.Core;
using Tallenex.Mui;

namespace Tallenex.Revit.SmartBrowser.Commands
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    
    public class CommandGeneralConfiguration : IExternalCommand, IExternalCommandAvailability
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            Core.Core core = new Tallenex.Revit.SmartBrowser.Core.Core();
            core.commandData = commandData;
            core.message = message;
            core.elements = elements;
            core.action = "CommandGeneralConfiguration";
            core.actionParam = "";
            core.Start();
            // message is a ref parameter, so copying core.message back is how text set by Core
            // reaches Revit.
            message = core.message;
            return core.Result;
        }

        public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            return true;
        }
    }
}
