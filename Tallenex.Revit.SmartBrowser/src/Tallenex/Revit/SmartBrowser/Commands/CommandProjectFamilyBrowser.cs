/*
 * Revit command that hands its arguments to Core with the action "ProjectFamilyBrowser" and an
 * empty parameter, then returns Core's result and message.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;

using System.Windows.Forms;

using Tallenex.Gui.Forms;
using Tallenex.Mui;
using Tallenex.Revit.SmartBrowser.Core;
using Tallenex.Revit.SmartBrowser.Forms;
using Tallenex.Revit.SmartBrowser.DwfxManager;

namespace Tallenex.Revit.SmartBrowser.Commands
{
    /// <summary>
    /// With manual transaction mode Revit opens no transaction, so any model change must start its
    /// own.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class CommandProjectFamilyBrowser : IExternalCommand, IExternalCommandAvailability
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            Core.Core core = new Core.Core();
            core.commandData = commandData;
            core.message = message;
            core.elements = elements;
            core.action = "ProjectFamilyBrowser";
            core.actionParam = "";

            core.Start();
            // Copying message back lets Revit show any text Core set.
            message = core.message;
            return core.Result;
        }

        public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            // The command is offered in every context, with no check on the document or selection.
            return true;
        }
    }
}
