using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Tallenex.Revit.LE.Extentions.Utilities
{
    public partial class FilteredElementCollectorUtilities
    {
        /// <summary>
        /// The elements whose boxes meet the box spanned by the two points, raised at the top by
        /// distanceUp.
        /// </summary>
        public static FilteredElementCollector GetFilteredElementCollectorByOutlinePoints(Document document, XYZ point1, XYZ point2, double distanceUp)
        {
            XYZ min = new XYZ(Math.Min(point1.X, point2.X), Math.Min(point1.Y, point2.Y), Math.Min(point1.Z, point2.Z));
            XYZ max = new XYZ(Math.Max(point1.X, point2.X), Math.Max(point1.Y, point2.Y), Math.Max(point1.Z, point2.Z) + distanceUp);
            return new FilteredElementCollector(document).WherePasses(new BoundingBoxIntersectsFilter(new Outline(min, max)));
        }

        /// <summary>
        /// The element types of the class in the document.
        /// </summary>
        public static List<Element> GetElementTypesOfClass(Document document, Type type)
        {
            return new FilteredElementCollector(document).OfClass(type).WhereElementIsElementType().ToElements().ToList();
        }

        /// <summary>
        /// A filter passing the elements of any of the categories (by integer id).
        /// </summary>
        public static ElementFilter GetCategoriesFilter(ICollection<int> categoryIds)
        {
            return new ElementMulticategoryFilter(categoryIds.Select(id => (BuiltInCategory)id).ToList());
        }
    }
}
