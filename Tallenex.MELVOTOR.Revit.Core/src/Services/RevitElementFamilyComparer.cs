using System.Collections.Generic;
using Tallenex.FENNOTOR.Pelvodor.Utilities.Extensions;
using Autodesk.Revit.DB;

namespace Tallenex.MELVOTOR.Revit.Core.Services
{
    /// <summary>
    /// Equality compares the element ids held by the family parameters, and the hash comes from that
    /// same family id.
    /// </summary>
    public class RevitElementFamilyComparer:IEqualityComparer<Element>
    {
        public bool Equals(Element x, Element y)
        {
            return FamilyId(x).Equals(FamilyId(y));
        }

        public int GetHashCode(Element obj)
        {
            return FamilyId(obj).IntOrLong().GetHashCode();
        }

        private static ElementId FamilyId(Element element)
        {
            Parameter parameter = element.get_Parameter(BuiltInParameter.ELEM_FAMILY_PARAM);
            return parameter?.AsElementId() ?? ElementId.InvalidElementId;
        }
    }
}
