using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.Common;

namespace Tallenex.Revit.LE.Extentions.Utilities
{
    /// <summary>
    /// Collectors of the elements around an element or a point, by their boxes.
    /// </summary>
    public partial class FilteredElementCollectorUtilities
    {
        /// <summary>
        /// The elements whose boxes meet the element's box (itself included); only instances when
        /// justNotElementTypes is set. Null when the element has no box.
        /// </summary>
        public static FilteredElementCollector GetFilteredElementCollectorByBoundingBoxXYZ(Element element, bool justNotElementTypes)
        {
            BoundingBoxXYZ box = element.get_BoundingBox(null);
            if (box == null)
                return null;
            FilteredElementCollector collector = new FilteredElementCollector(element.Document).WherePasses(new BoundingBoxIntersectsFilter(new Outline(box.Min, box.Max)));
            return justNotElementTypes ? collector.WhereElementIsNotElementType() : collector;
        }

        /// <summary>
        /// The elements whose boxes meet the vertical segment from the point up by distanceUp.
        /// </summary>
        public static FilteredElementCollector GetFilteredElementCollectorByPoint(Document document, XYZ point, double distanceUp = 2.0)
        {
            return new FilteredElementCollector(document).WherePasses(new BoundingBoxIntersectsFilter(new Outline(point, point + XYZ.BasisZ * distanceUp)));
        }

        /// <summary>
        /// The elements whose boxes meet the cube of half-size distance about the point.
        /// </summary>
        public static FilteredElementCollector GetFilteredElementCollectorByPointCubic(Document document, XYZ point, double distance = 2.0)
        {
            XYZ half = new XYZ(distance, distance, distance);
            return new FilteredElementCollector(document).WherePasses(new BoundingBoxIntersectsFilter(new Outline(point - half, point + half)));
        }

        /// <summary>
        /// The room or space at the point (room first when asked).
        /// </summary>
        public static SpatialElement GetSpatialElementAtPoint(Document document, XYZ point, bool roomFirst)
        {
            return ElementInfoCS.GetSpatialElementAtPoint(document, point, roomFirst);
        }
    }
}
