/*
 * Turns sequences of Revit elements into lists of their ids.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Tallenex.Revit.LE.Extentions.Utilities
{
    /// <summary>
    /// The ids of elements, as ids or as numbers.
    /// </summary>
    public static class EPUtils
    {
        public static List<ElementId> GetIds<T>(IEnumerable<T> elements) where T : Element
        {
            // Null elements are dropped and order is kept, so the result can be shorter than the
            // input.
            return elements.Where(e => e != null).Select(e => e.Id).ToList();
        }

        public static List<int> GetElementIds<T>(IEnumerable<T> elements) where T : Element
        {
            // IntegerValue gives each id as an int.
            return elements.Where(e => e != null).Select(e => e.Id.IntegerValue).ToList();
        }
    }
}
