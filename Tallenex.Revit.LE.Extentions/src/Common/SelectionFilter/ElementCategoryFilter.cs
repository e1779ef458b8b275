/*
 * Revit selection filter that accepts an element when its category is one of the allowed built-in
 * categories and, if instances only were asked for, the element is not an ElementType; every
 * picked reference is refused.
 */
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
        protected BuiltInCategory[] _allowedCategories;
        protected bool _checkIfElementIsInstance;

        /// <summary>
        /// Leaves both fields unset for a subclass to fill; AllowElement reads _allowedCategories,
        /// so it must be set first.
        /// </summary>
        protected ElementCategoryFilter()
        {
        }

        public ElementCategoryFilter(BuiltInCategory[] categories, bool instancesOnly)
        {
            _allowedCategories = categories;
            _checkIfElementIsInstance = instancesOnly;
        }

        public virtual bool AllowElement(Element elem)
        {
            // A null Category refuses the element before its id is read; the id's integer is cast
            // to BuiltInCategory, so only built-in categories can match.
            return elem.Category != null && _allowedCategories.Contains((BuiltInCategory)elem.Category.Id.IntegerValue)
                && !(_checkIfElementIsInstance && elem is ElementType);
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            return false;
        }
    }
}
