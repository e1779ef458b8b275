/*
 * Selection filter that lets the user pick only top-level structural framing or structural
 * foundation family instances. An instance is rejected when its host or its super component is
 * itself framing or foundation, so hosted or nested parts do not pass. Any other element, and any
 * exception, gives false, while references are never filtered.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

namespace Tallenex.Revit.LE.Extentions.Migrate2013.SheetDimensionManager.Selection
{
    public class StructuralFramingSelectionFilter : ISelectionFilter
    {

        public bool AllowElement(Element elem)
        {
            try
            {
                if (elem != null && elem.Category != null)
                {
                    if (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralFraming ||
                        elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralFoundation)
                    {
                        if (elem is FamilyInstance)
                        {
                            var fi = elem as FamilyInstance;
                            // Example: a standalone beam with no host and no super component is
                            // accepted at once, and a foundation nested in a framing family is
                            // rejected by the super component check.
                            if (fi.Host == null && fi.SuperComponent == null)
                            {
                                return true;
                            }
                            else
                            {
                                // A host or parent of any other category does not block the
                                // instance, which then reaches the final true.
                                if (fi.Host != null)
                                {
                                    if (fi.Host.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralFraming ||
                                        fi.Host.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralFoundation)
                                    {
                                        return false;
                                    }
                                }

                                if (fi.SuperComponent != null)
                                {
                                    if (fi.SuperComponent.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralFraming ||
                                        fi.SuperComponent.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralFoundation)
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
            catch
            {
            }
            // Also reached when an exception is swallowed, for example when a host has no
            // category, so the element is refused.
            return false;
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            return true;
        }
    }
}
