/*
 * Declares a controller class whose only member is an empty parameterless constructor, so creating
 * one has no effect.
 */
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using System.Windows;
using System.Windows.Controls;
using Autodesk.Revit.UI.Selection;
using Tallenex.Revit.LE.Extentions.Utilities;

namespace Tallenex.Revit.LE.Extentions.InsertElements.VirtualGrid.Binding
{
    public class AnyCategoryBindingController
    {
        public AnyCategoryBindingController()
        {

        }


    }
}
