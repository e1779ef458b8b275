/*
 * Finds an element's type as a plain Element and lists the family symbols of a family.
 */
using Autodesk.Revit.DB;

using System.Collections.Generic;
using System.Linq;


namespace Tallenex.MELVOTOR.ElementUtils {
    public class ElementInfoUtils {

        public static Element GetObjectTypeAsElement(Element element, Document doc = null) {
            try {
                if (element != null) {
                    ElementId id = element.GetTypeId();
                    // The type is looked up in the element's own document; any failure gives null.
                    return CollectorUtils.GetElement(element.Document, id);
                }
            } catch {
            }

            return null;
        }

        public static List<FamilySymbol> Symbols(Family family) {
            // Ids that do not resolve to a FamilySymbol are dropped.
            return family.GetFamilySymbolIds().Select(id => family.Document.GetElement(id) as FamilySymbol).Where(s => s != null).ToList();
        }
    }
}
