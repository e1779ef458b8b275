/*
 * Runs the modify-families command by filling a Core instance with Revit's command data and the
 * action name "CommandModifyFamilies", calling Start, and passing Core's message and Result back
 * to Revit. The transaction mode is Manual, unlike the family browser command, so Revit opens no
 * transaction around this command.
 */
using System.Windows.Forms;
using Tallenex.Revit.SmartBrowser.CgTraderWeb;
using Tallenex.Revit.SmartBrowser.CommonFunctions;
using Tallenex.Revit.SmartBrowser.Core;
using Tallenex.Revit.SmartBrowser.Forms;
using Tallenex.Revit.SmartBrowser.ModifyManager;
using Tallenex.Revit.SmartBrowser.XMLDataClases;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tallenex.Revit.LE.Extentions.Common;
using Tallenex.Revit.LE.Extentions.Utilities;
using LoadFamily.XMLDataClases;

namespace Tallenex.Revit.SmartBrowser.Commands
{
    [Transaction(TransactionMode.Manual), Regeneration(RegenerationOption.Manual)]
    public class CommandModifyFamilies : IExternalCommand, IExternalCommandAvailability
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            Core.Core core = new Core.Core();

            core.commandData = commandData;
            core.message = message;
            core.elements = elements;
            // This action string is the only value that differs from the family browser command.
            core.action = "CommandModifyFamilies";
            core.actionParam = "";

            core.Start();
            message = core.message;

            return core.Result;
        }

        public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            // Always available, regardless of the active document or selected categories.
            return true;
        }
    }
}
