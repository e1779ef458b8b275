using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using LoadFamily.XMLDataClases;
using Tallenex.Mui;
using Tallenex.Revit.SmartBrowser.ProjectManager;

namespace Tallenex.Revit.SmartBrowser.ExternalCommands
{
    /// <summary>
    /// Update families from the library: the project's families that the current library holds
    /// with differences are reloaded from their library files.
    /// </summary>
    public class ExternalCommandUpdateFamiliesFromModifyForm
    {
        public static Result AGAExecute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            Families library = Families.OpenFamiliesLibraryFromPath(CommonFunctions.CommonFunctions.GetCurrentXMLFilePath());
            ProjectFamiliesManager manager = new ProjectFamiliesManager(commandData);
            List<oFamily> changed = library == null ? null : manager.SearchForSameFamiliesForRealoadInProject(library, false);
            if (changed == null || changed.Count == 0)
            {
                MessageBox.Show(Localization.GetString("messageNoFamiliesForReload"), CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return Result.Succeeded;
            }
            int reloadedCount = 0;
            manager.ReloadFamilies(changed.Select(f => f.oPath).ToList(), false, true, false, ref reloadedCount);
            return Result.Succeeded;
        }
    }
}
