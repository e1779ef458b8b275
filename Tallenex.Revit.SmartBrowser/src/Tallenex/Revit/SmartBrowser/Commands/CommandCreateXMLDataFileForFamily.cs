using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;

namespace Tallenex.Revit.SmartBrowser.Commands
{
    /// <summary>
    /// Creates the library XML of a folder of families: the browser options, where the library
    /// folders are chosen and read (Core's "XMLManager").
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class CommandCreateXMLDataFileForFamily : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, Autodesk.Revit.DB.ElementSet elements)
        {
            Core.Core core = new Core.Core();
            core.commandData = commandData;
            core.message = message;
            core.elements = elements;
            core.action = "XMLManager";
            core.actionParam = "";

            core.Start();

            message = core.message;
            return core.Result;
        }
    }
}
