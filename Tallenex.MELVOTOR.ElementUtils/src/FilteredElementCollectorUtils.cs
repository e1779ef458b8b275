/*
 * Builds a collector of the non-type elements in a document whose bounding box contains a given
 * point.
 */
using Autodesk.Revit.DB;

using System;

namespace Tallenex.MELVOTOR.ElementUtils {

    public class FilteredElementCollectorUtils {

        public static FilteredElementCollector GetFilteredElementCollectorByPointContains(Document document, XYZ point) {
            try {
                BoundingBoxContainsPointFilter boundingBoxFilter = new BoundingBoxContainsPointFilter(point);
                FilteredElementCollector collector = new FilteredElementCollector(document); ;
                // The collector is returned unevaluated, so elements are read only when the caller
                // iterates it. Any exception while building it gives null.
                collector.WherePasses(boundingBoxFilter).WhereElementIsNotElementType();

                return collector;
            } catch (Exception) {
            }

            return null;

        }
    }
}
