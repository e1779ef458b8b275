/*
 * Controller variant whose InitController override is empty and skips the base call, so no base
 * setup or menu items are added.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tallenex.Revit.LE.Extentions.Common.Controls.Modify2;
using Autodesk.Revit.UI.Selection;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.Modify2.Controllers
{
    public class Modify2CommonCommandsCntrollerModlessBimView : Modify2CommonCommandsCntroller
    {
        public override void InitController(ref ElementBrowserModify2 elementBrowser)
        {
        }
    }
}
