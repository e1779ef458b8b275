/*
 * Contract for building a DocableMenu from a running Revit UIApplication.
 */
using Tallenex.AppApi.Models.Menu;
using Autodesk.Revit.UI;

namespace Tallenex.AppApi.Controllers.Interfaces
{
    public interface IDocableMenuCreator
    {
        DocableMenu CreateDocableAplicationMenus(UIApplication uiApp);
    }
}
