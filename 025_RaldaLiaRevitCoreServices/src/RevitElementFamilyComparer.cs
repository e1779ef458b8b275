/*
 * Equates two Revit elements by comparing, with ==, what get_Parameter returns for their family
 * parameter, while hashing each element by its own id value.
 */
using System.Collections.Generic;
using Tallenex.FENNOTOR.Pelvodor.Utilities.Extensions;
using Autodesk.Revit.DB;

namespace Tallenex.MELVOTOR.Revit.Core.Services
{
    public class RevitElementFamilyComparer:IEqualityComparer<Element>
    {
        public bool Equals(Element x, Element y)
        {
            return x.get_Parameter(BuiltInParameter.ELEM_FAMILY_PARAM) == y.get_Parameter(BuiltInParameter.ELEM_FAMILY_PARAM);
        }

        public int GetHashCode(Element obj)
        {
            return obj.Id.IntOrLong().GetHashCode();
        }
    }
}
