using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace Tallenex.Revit.LE.Extentions.Common.SelectionFilter
{
    /// <summary>
    /// Lets the user pick only elements of the categories (only instances when asked).
    /// </summary>
    public class ElementCategoryFilter : ISelectionFilter
    {
        private readonly BuiltInCategory[] _categories;
        private readonly bool _instancesOnly;

        public ElementCategoryFilter(BuiltInCategory[] categories, bool instancesOnly)
        {
            _categories = categories;
            _instancesOnly = instancesOnly;
        }

        public bool AllowElement(Element elem)
        {
            return elem.Category != null && _categories.Contains((BuiltInCategory)elem.Category.Id.IntegerValue)
                && !(_instancesOnly && elem is ElementType);
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            return false;
        }
    }
}
