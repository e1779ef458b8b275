/*
 * Selection filter for Revit's interactive picking that accepts only generic-model elements tagged
 * as virtual-grid sprinkler components. An element passes if it is a stand-alone family instance
 * or a family symbol and its type's VirtualGridSubComponentParameter text equals the sprinkler
 * value. Picking of references is always refused.
 */
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB;
using Tallenex.Revit.LorroZo.InsertElements.VirtualGrid;

namespace Tallenex.Revit.LorroZo.InsertElements.Sprinklers
{
    public class SprinklerVirtualGridElementSelectionFilter : ISelectionFilter
    {
        public bool AllowElement(Element element)
        {
            // Elements without a category, such as some non-model elements, are rejected before
            // the category test.
            if (element != null && element.Category != null)
            {
                if (element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_GenericModel)
                {
                    if (element is FamilyInstance)
                    {
                        FamilyInstance fi = element as FamilyInstance;
                        // Instances that are nested in, or carry, other family components are
                        // refused even if their type is tagged.
                        if (fi != null && fi.SubComponents == null && fi.SuperComponent == null)
                        {
                            try
                            {
                                // The parameter is read from the instance's type, not the instance
                                // itself. If the type lacks it, get_Parameter returns null, and
                                // AsString throws into the empty catch, which rejects the element.
                                if (fi.Symbol.get_Parameter(GlobalParametersVG.VirtualGridSubComponentParameter).AsString() == GlobalParametersVG.VirtualGridSubComponentParameterValueSprinkler)
                                {
                                    return true;
                                }
                            }
                            catch
                            {
                            }

                            return false;
                        }
                    }
                    else if (element is FamilySymbol)
                    {
                        FamilySymbol symbol = element as FamilySymbol;
                        try
                        {
                            // Same tag test as for instances, applied to the symbol directly.
                            if (symbol.get_Parameter(GlobalParametersVG.VirtualGridSubComponentParameter).AsString() == GlobalParametersVG.VirtualGridSubComponentParameterValueSprinkler)
                            {
                                return true;
                            }
                        }
                        catch
                        {
                        }

                        return false;
                    }
                }
            }
            return false;
        }

        public bool AllowReference(Reference refer, XYZ point)
        {
            // Returning false blocks picking of faces, edges and other references, so only whole
            // elements can be selected.
            return false;
        }
    }
}
