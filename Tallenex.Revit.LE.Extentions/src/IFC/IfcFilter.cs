/*
 * Limits interactive selection to family instances of the given categories, turning away any for
 * which IfcGeometry.ContainsMepCurve returns true; references can never be picked.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace Tallenex.Revit.LE.Extentions.IFC
{
    public class IfcFilter : ISelectionFilter
    {
        protected BuiltInCategory[] _allowedCategories;

        public IfcFilter(BuiltInCategory[] allowedCategories, bool chekForInstance = false)
        {
            _allowedCategories = allowedCategories;
        }

        #region ISelectionFilter Members

        /// <summary>
        /// The first allowed category that matches the element's category id decides the result;
        /// element types, elements with no category and elements that are not family instances are
        /// rejected.
        /// </summary>
        public virtual bool AllowElement(Element element)
        {
            if (null != element && !(element is ElementType) && null != element.Category)
            {
                foreach (BuiltInCategory bic in _allowedCategories)
                {
                    if ((int)bic == element.Category.Id.IntegerValue && element is FamilyInstance)
                    {
                        if (IfcGeometry.ContainsMepCurve(element as FamilyInstance, bic))
                            return false;
                        else
                            return true;
                    }
                }
            }
            return false;
        }


        public bool AllowReference(Reference refer, XYZ point)
        {
            return false;
        }

        #endregion
    }
}
