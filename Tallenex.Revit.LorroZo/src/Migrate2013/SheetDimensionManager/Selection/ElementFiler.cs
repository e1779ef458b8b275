/*
 * Selection filters for Revit pick operations. StructuralFramingSelectionFilter accepts structural
 * framing and structural foundation family instances unless their host or parent component is
 * itself framing or foundation. ElementFiler accepts any element that has a category. Both accept
 * every reference, and both reject an element when evaluating it throws.
 */
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB;

namespace Tallenex.Revit.LorroZo.Migrate2013.SheetDimensionManager.Selection
{


    public class StructuralFramingSelectionFilter : ISelectionFilter
    {
        public bool AllowElement(Element elem)
        {
            try
            {

                if (elem != null)
                {
                    if (elem.Category != null)
                    {
                        if (elem.Category.Id.IntegerValue == (int)Autodesk.Revit.DB.BuiltInCategory.OST_StructuralFraming || elem.Category.Id.IntegerValue == (int)Autodesk.Revit.DB.BuiltInCategory.OST_StructuralFoundation)
                        {
                            if (elem is FamilyInstance)
                            {
                                FamilyInstance fi = elem as FamilyInstance;
                                // Akceptowane tylko samodzielne elementy ramy konstrukcyjnej lub fundamentów albo takie, których nadrzędny element ma inną kategorię
                                if (fi.Host == null && fi.SuperComponent == null)
                                {
                                    return true;
                                }
                                else
                                {
                                    if (fi.Host != null)
                                    {
                                        // For example, a beam hosted by a wall is accepted, while
                                        // one hosted by another framing or foundation element is
                                        // rejected.
                                        if (fi.Host.Category.Id.IntegerValue == (int)Autodesk.Revit.DB.BuiltInCategory.OST_StructuralFraming || fi.Host.Category.Id.IntegerValue == (int)Autodesk.Revit.DB.BuiltInCategory.OST_StructuralFoundation)
                                        {
                                           return false;
                                        }
                                    }
                                    if (fi.SuperComponent != null)
                                    {
                                        // Nested components whose parent is framing or foundation
                                        // are rejected, so only the outer element can be picked.
                                        if (fi.SuperComponent.Category.Id.IntegerValue == (int)Autodesk.Revit.DB.BuiltInCategory.OST_StructuralFraming || fi.SuperComponent.Category.Id.IntegerValue == (int)Autodesk.Revit.DB.BuiltInCategory.OST_StructuralFoundation)
                                        {
                                            return false;
                                        }
                                    }
                                    return true;

                                }
                            }
                        }
                    }
                }
            }
            catch { }

            // Null elements, elements without a category, other categories and non-FamilyInstance
            // elements all end here, as do exceptions such as a host without a category.
            return false;
        }

        public bool AllowReference(Reference reference, Autodesk.Revit.DB.XYZ position)
        {
             // Every reference passes, so picks of sub-element references are not filtered by
             // category.
             return true;
        }
    }
    public class ElementFiler : ISelectionFilter
    {
        public bool AllowElement(Element elem)
        {
            try
            {

                if (elem != null)
                {
                    if (elem.Category != null)
                    {
                        // Any element with a category is accepted, whatever that category is.
                        return true;
                     }
                }
            }
            catch { }

            return false;
        }

        public bool AllowReference(Reference reference, Autodesk.Revit.DB.XYZ position)
        {
            return true;
        }
    }

}
