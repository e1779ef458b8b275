/*
 * Contract for starting an app from a Revit UIApplication, reporting a Result.
 */
using Autodesk.Revit.UI;

namespace Tallenex.AppApi.Controllers.Interfaces
{
    public interface ISmartRevitAppWithResult
    {
        Result Start(UIApplication UiApp);
    }
}
