/*
 * Maps elements to families: a Family element maps to itself, a FamilySymbol to the family that
 * owns it, and anything else to nothing. ExtractFamilies sends each element through ExtractFamily
 * and splits the results into families and leftovers. ExtractUniqueFamilies discards the leftovers
 * and keeps one family per Id.
 */
using Tallenex.MELVOTOR.CollectionExtensions;
using System.Linq;

namespace Tallenex.FENNOTOR.ElementUtils.FamilyUtils
{
    public static class FamilyUtilities
    {
        /// <summary>
        /// Families are deduplicated by Id. Elements with no family are dropped silently.
        /// </summary>
        public static List<Autodesk.Revit.DB.Family> ExtractUniqueFamilies<T>(List<T> elements) where T: Element
        {
            // For example, two types of the same family plus a wall make ExtractFamilies return
            // that family twice, and this result holds it once.
            return ExtractFamilies(elements, out _).DistinctByExt(x => x.Id).ToList();
        }

        /// <summary>
        /// Elements that are neither a Family nor a FamilySymbol are collected in
        /// notBelongingToFamily. Null items go there too.
        /// </summary>
        public static List<Autodesk.Revit.DB.Family> ExtractFamilies<T>(List<T> elements, out List<Element> notBelongingToFamily) where T : Element
        {
            var list = new List<Autodesk.Revit.DB.Family>();
            // This is assigned before the null check, so when elements is null the out list is
            // empty rather than null.
            notBelongingToFamily = new List<Element>();

            if(elements != null)
            {               
                foreach (var item in elements)
                {
                    var f = ExtractFamily(item);
                    if(f != null)
                    {
                        list.Add(f);
                    }
                    else
                    {
                        notBelongingToFamily.Add(item);
                    }
                }
            }
            return list;
        }

        private static Autodesk.Revit.DB.Family ExtractFamily(Element element)
        {
            Autodesk.Revit.DB.Family output = null;

            if (element != null)
            {
                output = element as Autodesk.Revit.DB.Family;
                if (output == null)
                {
                    var symbol = element as FamilySymbol;
                    if (symbol != null)
                    {
                        output = symbol.Family;
                    }
                }   
            }

            return output;
        }
    }
}
