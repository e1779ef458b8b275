/*
 * Revit command entry that closes the family browser form through Utilities, then shows an
 * XmlManagerForm for the current command data as a modal dialog.
 */
using Tallenex.Revit.SmartBrowser.Forms;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using LoadFamily.XMLDataClases;

namespace Tallenex.Revit.SmartBrowser.ExternalCommands
{
    [Transaction(TransactionMode.Automatic)]
    [Regeneration(RegenerationOption.Automatic)]
    public class CreateFamiliesXML
    {
        /// <summary>
        /// The AGA Execute
        /// </summary>
        /// <param name="commandData">Autodesk.Revit.ExternalCommandData</param>
        /// <param name="message">string</param>
        /// <param name="elements">Autodesk.Revit.ElementSet</param>
        /// <returns>Autodesk.Revit.IExternalCommand.Result</returns>
        public static Result AGAExecute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            Utilities.FamilyBrowserFormShutDown();

            var x = new XmlManagerForm(commandData);
            x.ShowDialog();

            // Succeeded is returned whatever the dialog's result was.
            return Result.Succeeded;
        }
    }
}
