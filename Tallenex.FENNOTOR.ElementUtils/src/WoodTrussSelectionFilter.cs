/*
 * Lets a Revit pick accept only trusses whose truss type TrussUtils does not mark as metal, and
 * rejects all other elements.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI.Selection;

namespace Tallenex.FENNOTOR.ElementUtils
{
    public class WoodTrussSelectionFilter : ISelectionFilter
    {
        public WoodTrussSelectionFilter() { }

        public bool AllowElement(Element element)
        {
            if (element != null && element is Truss truss)
            {
                try
                {
                    // An exception from the metal check rejects the truss; AllowReference accepts
                    // every reference.
                    return !TrussUtils.IsMetalTrussByMetalTrussParam(truss.TrussType);
                }
                catch { }
            }
            return false;
        }

        public bool AllowReference(Reference r, XYZ point)
        {
            return true;
        }
    }
}
