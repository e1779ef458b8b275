/*
 * Declares a concrete subclass of Controls.ElementBrowserModify2 that adds no members.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tallenex.Revit.LE.Extentions.Utilities;


namespace Tallenex.Revit.LE.Extentions.Common.CategoryConfiguration
{
    public class CategoryConfiguration_EB2Inherited : Controls.ElementBrowserModify2{ }
}
