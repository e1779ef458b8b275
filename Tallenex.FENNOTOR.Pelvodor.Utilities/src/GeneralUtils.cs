/*
 * Turns host element collections into typed lists. An ElementSet becomes a list of its elements,
 * and a list of elements becomes the family instances in it, in the same order.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Tallenex.FENNOTOR.Pelvodor.Utilities
{
    public static class GeneralUtils
    {
        public static List<Element> ConvertToList(ElementSet elements)
        {
            List<Element> list = new List<Element>();
            foreach (Element element in elements)
            {
                list.Add(element);
            }
            return list;
        }

        /// <summary>
        /// The family instances among the elements.
        /// </summary>
        public static List<FamilyInstance> ConvertToList(List<Element> elements)
        {
            List<FamilyInstance> list = new List<FamilyInstance>();
            foreach (Element element in elements)
            {
                // Elements of any other type are skipped, so the result can be shorter than the
                // input.
                if (element is FamilyInstance familyInstance)
                {
                    list.Add(familyInstance);
                }
            }
            return list;
        }
    }
}
