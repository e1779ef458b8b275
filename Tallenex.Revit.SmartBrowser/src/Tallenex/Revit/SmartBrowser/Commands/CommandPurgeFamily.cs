/*
 * Revit external command that runs the purge action. It fills a new Core instance with the command
 * data, message and selection, sets the action name to "PurgeFamily" with an empty parameter, and
 * calls Start. The message and result that Core holds afterwards are handed back to Revit through
 * the ref parameter and the return value.
 */
using System.Xml.Serialization;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Revit.SmartBrowser.LoggerUtilities;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tallenex.Revit.SmartBrowser.Core;

namespace Tallenex.Revit.SmartBrowser.Commands
{
    [TransactionAttribute(TransactionMode.Manual)]
    [RegenerationAttribute(RegenerationOption.Manual)]
    public class CommandPurgeFamily : IExternalCommand, IExternalCommandAvailability
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            Core.Core core = new Core.Core();
            core.commandData = commandData;
            core.message = message;
            core.elements = elements;
            core.action = "PurgeFamily";
            core.actionParam = "";

            core.Start();

            message = core.message;
            return core.Result;
        }

        #region IExternalCommandAvailable Members

        public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            // The command is offered whatever the document state or selected categories.
            return true;
        }

        #endregion
    }
}
