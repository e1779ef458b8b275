/*
 * Revit external command that passes all its work to a shared Core object. Execute copies the
 * command data, message and element set into Core, names the action with a fixed string and an
 * empty parameter, then runs Start. It hands Core's message and Result back to Revit. Availability
 * always returns true, so the command is enabled in every context.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Tallenex.Revit.SmartBrowser.Commands
{
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual), 
    Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    public class CommandUpdateFamiliesFromModifyForm : IExternalCommand, IExternalCommandAvailability
    {
        #region IExternalCommand Members  

        public Autodesk.Revit.UI.Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
			var command = new Tallenex.Revit.SmartBrowser.Core.Core();
			command.commandData = commandData;
			command.message = message;
			command.elements = elements;
			command.action = "CommandUpdateFamiliesFromModifyForm";
			command.actionParam = "";
			command.Start();
			// Start may have changed the message, so it is copied back through the ref parameter
			// for Revit to use.
			message = command.message;
			return command.Result;
        }

        #endregion

        #region IExternalCommandAvailability Members

        public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            return true;
        }

        #endregion

    }
}
