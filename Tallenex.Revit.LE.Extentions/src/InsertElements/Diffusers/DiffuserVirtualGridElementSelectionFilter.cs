/*
 * Limits interactive Revit picks to speciality-equipment elements whose type carries the
 * virtual-grid sub-component parameter with the expected value. A family instance must also stand
 * alone: it has no super component, and GetSubComponents returns null for it. A family symbol is
 * checked by the parameter alone. Reference picks are always refused.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using Tallenex.Revit.LE.Extentions.Common;
using Autodesk.Revit.UI;
using Tallenex.Revit.LE.Extentions.Utilities;
using Tallenex.Revit.LE.Extentions.InsertElements.VirtualGrid;

namespace Tallenex.Revit.LE.Extentions.InsertElements.Diffusers
{
    public class DiffuserVirtualGridElementSelectionFilter : ISelectionFilter
    {
        public bool AllowElement(Element element)
        {
            if (element != null)
            {
                if (element.Category == null)
                    return false;

                // Elements of any other category fall through to the final false.
                if (element.Category.Id.IntegerValue == BuiltInCategory.OST_SpecialityEquipment.CIntId())
                {
                    if (element is FamilyInstance)
                    {
                        FamilyInstance fi = element as FamilyInstance;
                        List<Element> lelemSubComponents = SubComponentsUtilities.GetSubComponents(fi);

                        // Only a null result from GetSubComponents passes here, so an empty list
                        // still rejects the instance.
                        if (fi != null && lelemSubComponents == null && (fi.SuperComponent == null))
                        {
                            // If reading the parameter throws, for example when it is absent, the
                            // empty catch drops through to the false below.
                            try
                            {
                                if (fi.Symbol.get_Parameter(GlobalParametersVG.VirtualGridSubComponentParameter).AsString() == GlobalParametersVG.VirtualGridSubComponentParameterValue)
                                    return true;
                            }
                            catch { };
                        }
                    }
                    else if (element is FamilySymbol)
                    {
                        FamilySymbol fs = element as FamilySymbol;
                        try
                        {
                            if (fs.get_Parameter(GlobalParametersVG.VirtualGridSubComponentParameter).AsString() == GlobalParametersVG.VirtualGridSubComponentParameterValue)
                                return true;
                        }
                        catch { };
                    }
                    return false;
                }
            }
            return false;
        }

        public bool AllowReference(Reference refer, XYZ point)
        {
            return false;
        }
    }
}
