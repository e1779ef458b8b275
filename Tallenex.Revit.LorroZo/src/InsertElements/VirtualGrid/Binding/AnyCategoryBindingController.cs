/*
 * Declares an empty controller with only a parameterless constructor; it holds no state and does
 * no work.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;

namespace Tallenex.Revit.LorroZo.InsertElements.VirtualGrid.Binding
{
    public class AnyCategoryBindingController
    {
        public AnyCategoryBindingController()
        {
        }
    }
}
