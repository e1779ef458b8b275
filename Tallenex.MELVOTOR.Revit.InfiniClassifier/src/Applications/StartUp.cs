/*
 * Revit add-in entry point: at startup it builds the ribbon menu through CreateMenu and reports
 * success, and at shutdown it does nothing but report success.
 */
using Autodesk.Revit.UI;
using Tallenex.MELVOTOR.Revit.InfiniClassifier.Menu;

namespace Tallenex.MELVOTOR.Revit.InfiniClassifier.Applications
{
    public class StartUp : IExternalApplication
    {
        public Result OnStartup(UIControlledApplication application)
        {
            // create the ribbon menu
            CreateMenu.Create(application);

            return Result.Succeeded;
        }

        public Result OnShutdown(UIControlledApplication application)
        {
            return Result.Succeeded;
        }
    }
}
