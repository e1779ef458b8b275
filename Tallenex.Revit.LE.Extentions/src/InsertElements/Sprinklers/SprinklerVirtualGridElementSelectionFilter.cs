/*
 * Limits interactive picking to Generic Model family instances or family types whose type
 * parameter marks them as sprinkler components of a virtual grid. Instances that contain
 * sub-components or sit inside another component are refused, parameter lookup failures count as
 * no match, and picking of references is always refused.
 */
namespace Tallenex.Revit.LE.Extentions.InsertElements.Sprinklers
{
    using System.Collections.Generic;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;
    using Autodesk.Revit.UI.Selection;
    using Tallenex.Revit.LE.Extentions.InsertElements.VirtualGrid;
    using Tallenex.Revit.LE.Extentions.Utilities;

    /// <summary>
    /// Выбор элементов виртуального грида
    /// </summary>
    public class SprinklerVirtualGridElementSelectionFilter : ISelectionFilter
    {
        public bool AllowElement(Element element)
        {
            if (element == null || element.Category == null)
            {
                return false;
            }

            // Elements of any other category are rejected here, before any parameter is read.
            if (element.Category.Id.IntegerValue != (int)BuiltInCategory.OST_GenericModel)
            {
                return false;
            }

            if (element is FamilyInstance)
            {
                FamilyInstance instance = element as FamilyInstance;
                List<Element> subComponents = SubComponentsUtilities.GetSubComponents(instance);
                // Rejects instances that have sub-components or belong to a super component, so
                // only standalone top-level instances pass.
                if (instance == null || subComponents != null || instance.SuperComponent != null)
                {
                    return false;
                }

                // If the type lacks the parameter, get_Parameter returns null and AsString throws;
                // the empty catch turns that into a refusal.
                try
                {
                    // The marker is read from the instance's type, not from the instance itself.
                    if (instance.Symbol.get_Parameter(GlobalParametersVG.VirtualGridSubComponentParameter).AsString() == GlobalParametersVG.VirtualGridSubComponentParameterValueSprinkler)
                    {
                        return true;
                    }
                }
                catch
                {
                }
                return false;
            }

            if (element is FamilySymbol)
            {
                FamilySymbol symbol = element as FamilySymbol;
                try
                {
                    if (symbol.get_Parameter(GlobalParametersVG.VirtualGridSubComponentParameter).AsString() == GlobalParametersVG.VirtualGridSubComponentParameterValueSprinkler)
                    {
                        return true;
                    }
                }
                catch
                {
                }
            }
            return false;
        }

        public bool AllowReference(Reference refer, XYZ point)
        {
            // Returning false blocks picking of faces, edges and points, so only whole elements
            // can be chosen.
            return false;
        }
    }
}
