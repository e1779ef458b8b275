/*
 * Context-menu controller for a data grid that adds nothing of its own: its constructor is empty
 * and menu setup only runs the base controller's commands.
 */
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Tallenex.Revit.LE.Extentions.Common.Controls.Modify2.Controllers;

namespace Tallenex.Revit.LE.Extentions.Common.CategoryConfiguration.ConfigurationControllers
{
    public class Modify2DataGridViewContextMenuController : Modify2CommonCommandsCntroller
    {
        public Modify2DataGridViewContextMenuController() 
        {
        }

        public override void InitalizeMenuCommands()
        {
            base.InitalizeMenuCommands();
        }

    }
}
