using System.Windows.Forms;
using Tallenex.Revit.SmartBrowser.Core;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Tallenex.Revit.SmartBrowser.Commands
{
    /// <summary>
    /// Commands to start the open forms
    /// </summary>

    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class CommandUpgradeFamilies : IExternalCommand, IExternalCommandAvailability
    {
        /// <summary>
        /// The method to show the forms
        /// </summary>
        /// <param name="commandData"></param>
        /// <param name="message"></param>
        /// <param name="elements"></param>
        /// <returns></returns>
        public Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData, ref string message, Autodesk.Revit.DB.ElementSet elements)
        {
            Core.Core core = new Core.Core();
            core.commandData = commandData;
            core.message = message;
            core.elements = elements;
            core.action = "CommandUpgradeFamilies";
            core.actionParam = "";

            core.Start();

            message = core.message;
            return core.Result;
        }

        /// <summary>
        /// Can run every time
        /// </summary>
        /// <param name="applicationData"></param>
        /// <param name="selectedCategories"></param>
        /// <returns></returns>
        public bool IsCommandAvailable(Autodesk.Revit.UI.UIApplication applicationData, CategorySet selectedCategories)
        {
            return true;
        }
    }


    /// <summary>
    /// Commands to start the open forms
    /// </summary>
    
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class CommandOpenAndModifyFamilies : IExternalCommand, IExternalCommandAvailability
    {
        /// <summary>
        /// The method to show the forms
        /// </summary>
        /// <param name="commandData"></param>
        /// <param name="message"></param>
        /// <param name="elements"></param>
        /// <returns></returns>
        public Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData, ref string message, Autodesk.Revit.DB.ElementSet elements)
        {
            Core.Core core = new Core.Core();
            core.commandData = commandData;
            core.message = message;
            core.elements = elements;
            core.action = "CommandOpenAndModifyFamilies";
            core.actionParam = "";

            core.Start();

            message = core.message;
            return core.Result;
        }

        /// <summary>
        /// Can run every time
        /// </summary>
        /// <param name="applicationData"></param>
        /// <param name="selectedCategories"></param>
        /// <returns></returns>
        public bool IsCommandAvailable(Autodesk.Revit.UI.UIApplication applicationData, CategorySet selectedCategories)
        {
            return true;
        }
    }

    /// <summary>
    /// Commands to start the open forms
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class CommandInternalSmartBrowser : IExternalCommand, IExternalCommandAvailability
    {
        /// <summary>
        /// The method to show the forms
        /// </summary>
        /// <param name="commandData"></param>
        /// <param name="message"></param>
        /// <param name="elements"></param>
        /// <returns></returns>
        public Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData, ref string message, Autodesk.Revit.DB.ElementSet elements)
        {
            Core.Core core = new Core.Core();
            core.commandData = commandData;
            core.message = message;
            core.elements = elements;
            core.action = "InternalFamilyBrowser";
            core.actionParam = "";

            core.Start();

            message = core.message;
            return core.Result;
        }

        /// <summary>
        /// Can run every time
        /// </summary>
        /// <param name="applicationData"></param>
        /// <param name="selectedCategories"></param>
        /// <returns></returns>
        public bool IsCommandAvailable(Autodesk.Revit.UI.UIApplication applicationData, CategorySet selectedCategories)
        {
            return true;
        }
    }
}
