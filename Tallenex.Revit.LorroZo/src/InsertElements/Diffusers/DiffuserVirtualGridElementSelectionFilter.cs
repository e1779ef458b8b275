/*
 * Revit pick filter that accepts only duct-terminal elements marked as virtual-grid subcomponents.
 * Family instances pass only when they are standalone, with no subcomponents and no super
 * component, and their type carries the marker parameter. Family types are checked on their own
 * parameter. The parameter and its expected string value come from GlobalParametersVG. References
 * are always rejected.
 */
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB;
using Tallenex.Revit.LorroZo.InsertElements.VirtualGrid;

namespace Tallenex.Revit.LorroZo.InsertElements.Diffusers
{
    public class DiffuserVirtualGridElementSelectionFilter : ISelectionFilter
    {


        /// <summary>
        /// Any exception while reading the marker parameter is caught and treated as a rejection,
        /// for example when the parameter is absent and get_Parameter returns null.
        /// </summary>
        public bool AllowElement(Element element)
        {
            if (element != null)
            {
                if (element.Category == null) return false;
                if (element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_DuctTerminal)
                {
                    if (element is FamilyInstance)
                    {
                        var familyInstance = element as FamilyInstance;
                        // Marked instances that are nested in, or contain, other family instances
                        // are rejected.
                        if (familyInstance != null && familyInstance.SubComponents == null && familyInstance.SuperComponent == null)
                        {
                            try
                            {
                                if (familyInstance.Symbol.get_Parameter(GlobalParametersVG.VirtualGridSubComponentParameter).AsString() == GlobalParametersVG.VirtualGridSubComponentParameterValue)
                                    return true;
                            }
                            catch { }

                            return false;
                        }
                    }
                    else if (element is FamilySymbol)
                    {
                        var familySymbol = element as FamilySymbol;
                        try
                        {
                            if (familySymbol.get_Parameter(GlobalParametersVG.VirtualGridSubComponentParameter).AsString() == GlobalParametersVG.VirtualGridSubComponentParameterValue)
                                return true;
                        }
                        catch { }
                    }


                }
            }

            return false;
        }

        /// <summary>
        /// Returning false rejects every reference, including faces and edges of elements that
        /// AllowElement would accept.
        /// </summary>
        public bool AllowReference(Reference refer, XYZ point)
        {
            return false;
        }
    }
}
