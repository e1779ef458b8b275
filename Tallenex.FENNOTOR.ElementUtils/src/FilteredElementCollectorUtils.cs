/*
 * Builds FilteredElementCollectors narrowed by spatial filters: a bounding box that contains a
 * point, or one that intersects an outline made from points, an element's box or a cube around a
 * point. Other methods narrow by a given filter or by class. Each collector is returned
 * unevaluated, so the caller iterates it. Most methods catch any exception and return null, so
 * callers must check for null. Whether element types are excluded differs by method and is noted
 * on each.
 */
using Tallenex.MELVOTOR.CollectionExtensions;
using Autodesk.Revit.DB;
using Tallenex.MELVOTOR.Geometry;
using Tallenex.FENNOTOR.Pelvodor.Utilities;
using Tallenex.FENNOTOR.Pelvodor.Utilities.Extensions;

namespace Tallenex.FENNOTOR.ElementUtils
{
    public class FilteredElementCollectorUtils
    {
        /// <summary>
        /// Matches elements whose bounding box contains the point, excluding element types. Any
        /// failure returns null.
        /// </summary>
        public static FilteredElementCollector? GetFilteredElementCollectorByPointContains(Document document, XYZ point)
        {
            try
            {
                XYZ ptX = point;

                BoundingBoxContainsPointFilter oFilter = new BoundingBoxContainsPointFilter(ptX);

                var oCollector = new FilteredElementCollector(document);
                oCollector.WherePasses(oFilter).WhereElementIsNotElementType();
                return oCollector;
            }
            catch (Exception e)
            {
            }
            return null;
        }

        /// <summary>
        /// Matches non-type elements whose boxes intersect an outline from the two points, with the
        /// upper corner raised by distanceUp along Z. If ArrangePoints4Outline yields (0,0,0) and
        /// (5,5,0) and distanceUp is 3, the box spans z 0 to 3.
        /// </summary>
        public static FilteredElementCollector? GetFilteredElementCollectorByOutlinePoints(Document document,
            XYZ point0,
            XYZ point1,
            double distanceUp)
        {
            try
            {
                FilteredElementCollector? oCollector = null;
                XYZ pTemp0 = null;
                XYZ pTemp1 = null;
                BoundingBoxUtils.ArrangePoints4Outline(document.Application, point0, point1, out pTemp0, out pTemp1);
                XYZ pt0 = pTemp0;
                XYZ pt1 = pTemp1 + XYZ.BasisZ * distanceUp;
                Outline myOutLn = new Outline(pt0, pt1);
                BoundingBoxIntersectsFilter? filter = null;
                // If building the filter throws, it is retried with point1 as the low corner and
                // point0 plus distanceUp as the high corner. If that also throws, filter stays
                // null and the method returns null.
                try
                {
                    filter = new BoundingBoxIntersectsFilter(myOutLn);
                }
                catch (Exception e)
                {
                    oCollector = null;
                    try
                    {
                        pt0 = point1;
                        pt1 = point0 + XYZ.BasisZ * distanceUp;
                        myOutLn = new Outline(pt0, pt1);
                        filter = new BoundingBoxIntersectsFilter(myOutLn);

                    }
                    catch
                    {
                        oCollector = null;
                    }
                }

                if (filter != null)
                {
                    
                    oCollector = new FilteredElementCollector(document);
                    oCollector.WherePasses(filter).WhereElementIsNotElementType();
                }
                else
                {
                    return null;
                }

                return oCollector;
            }
            catch (Exception e)
            {
            }
            return null;
        }

        /// <summary>
        /// Works like the method above, but no height is added to either corner. The fallback
        /// simply swaps point0 and point1.
        /// </summary>
        public static FilteredElementCollector? GetFilteredElementCollectorByOutlinePointsVertical(Document document,
            XYZ point0,
            XYZ point1)
        {
            try
            {
                FilteredElementCollector? oCollector = null;
                XYZ pTemp0 = null;
                XYZ pTemp1 = null;
                BoundingBoxUtils.ArrangePoints4Outline(document.Application, point0, point1, out pTemp0, out pTemp1);
                XYZ pt0 = pTemp0;
                XYZ pt1 = pTemp1;
                Outline myOutLn = new Outline(pt0, pt1);
                BoundingBoxIntersectsFilter? filter = null;
                try
                {
                    filter = new BoundingBoxIntersectsFilter(myOutLn);
                }
                catch (Exception e)
                {
                    oCollector = null;
                    try
                    {
                        pt0 = point1;
                        pt1 = point0;
                        myOutLn = new Outline(pt0, pt1);
                        filter = new BoundingBoxIntersectsFilter(myOutLn);

                    }
                    catch
                    {
                        oCollector = null;
                    }
                }

                if (filter != null)
                {
                    
                    oCollector = new FilteredElementCollector(document);
                    oCollector.WherePasses(filter).WhereElementIsNotElementType();
                }
                else
                {
                    return null;
                }

                return oCollector;
            }
            catch (Exception e)
            {
            }
            return null;
        }

        /// <summary>
        /// Uses the element's model bounding box, since a null view is passed, and searches the
        /// element's own document. Element types are excluded only when justNotElementTypes is
        /// true.
        /// </summary>
        public static FilteredElementCollector? GetFilteredElementCollectorByBoundingBoxXYZ(Element element,
            bool justNotElementTypes = false)
        {
            try
            {
                Outline outline = BoundingBoxUtils.GetOutline(element.get_BoundingBox(null));

                if (outline is null) { return null; }

                var filterFace = new BoundingBoxIntersectsFilter(outline);
                var oCollector = new FilteredElementCollector(element.Document);
                oCollector.WherePasses(filterFace);

                if (justNotElementTypes)
                {
                    oCollector.WhereElementIsNotElementType();
                }

                return oCollector;
            }
            catch (Exception e)
            {
            }
            return null;
        }

        /// <summary>
        /// Searches a cube of half-side distance around the point. For point (10,0,0) and distance
        /// 2 the box runs from (8,-2,-2) to (12,2,2). Element types are not excluded.
        /// </summary>
        public static FilteredElementCollector? GetFilteredElementCollectorByPointCubic(Document document,
            XYZ point,
            double distance = 2)
        {
            try
            {
                XYZ min = new XYZ(point.X - distance, point.Y - distance, point.Z - distance);
                XYZ max = new XYZ(point.X + distance, point.Y + distance, point.Z + distance);
                Outline myOutLn = new Outline(min, max);
                BoundingBoxIntersectsFilter? filter = new BoundingBoxIntersectsFilter(myOutLn);
                var oCollector = new FilteredElementCollector(document);
                oCollector.WherePasses(filter);
                return oCollector;
            }
            catch (Exception e)
            {
            }
            return null;
        }

        /// <summary>
        /// BoundingBoxUtils.GetOutline builds the outline, and the outline overload below does the
        /// filtering.
        /// </summary>
        public static FilteredElementCollector? GetFilteredElementCollectorByPoint(Document document,
            XYZ point,
            double distanceUp = 2)
        {
            try
            {
                Outline outline = BoundingBoxUtils.GetOutline(point, distanceUp);

                if (outline is null) { return null; }
                return FilteredElementCollectorUtils.GetFilteredElementCollectorByOutline(document, outline);
            }
            catch (Exception e)
            {
            }
            return null;
        }
        /// <summary>
        /// Has no try/catch, so exceptions reach the caller. A null outline returns null, and
        /// element types are not excluded.
        /// </summary>
        public static FilteredElementCollector? GetFilteredElementCollectorByOutline(Document document,
            Outline? bBoxOutline)
        {
            if (bBoxOutline != null)
            {
                var filter = new BoundingBoxIntersectsFilter(bBoxOutline);
                var oCollector = new FilteredElementCollector(document);
                oCollector.WherePasses(filter);
                return oCollector;
            }
            return null;
        }

        /// <summary>
        /// Applies any caller-built filter as is, so element types are kept unless the filter
        /// removes them.
        /// </summary>
        public static FilteredElementCollector? GetFilteredElementCollectorByElementFilter(Document document,
            ElementFilter filter)
        {
            try
            {
                var oCollector = new FilteredElementCollector(document);
                oCollector.WherePasses(filter);
                return oCollector;
            }
            catch (Exception e)
            {
            }
            return null;
        }

        /// <summary>
        /// Uses an explicit tolerance and can limit the search to the given ids. A null or empty id
        /// list searches the whole document. Element types are excluded.
        /// </summary>
        public static FilteredElementCollector? GetFilteredElementCollectorByPointContains(Document document,
            XYZ point,
            double tolerance,
            List<ElementId>? searchInElements = null)
        {
            try
            {
                BoundingBoxContainsPointFilter oFilter = new BoundingBoxContainsPointFilter(point, tolerance);
                FilteredElementCollector? oCollector = null;
                if (!CollectionUtils.IsNullOrEmptyIList(searchInElements))
                {
                    oCollector = new FilteredElementCollector(document, searchInElements);
                }
                else
                {
                    oCollector = new FilteredElementCollector(document);
                }

                oCollector.WherePasses(oFilter).WhereElementIsNotElementType();
                return oCollector;
            }
            catch (Exception e)
            {
            }
            return null;
        }

        /// <summary>
        /// Unlike the element overload, this one has no try/catch, so exceptions from outline or
        /// filter creation propagate.
        /// </summary>
        public static FilteredElementCollector? GetFilteredElementCollectorByBoundingBoxXYZ(Document document,
            XYZ p0, XYZ p1,
            bool justNotElementTypes = false)
        {
            Outline outline = BoundingBoxUtils.GetOutline(document, p0, p1);

            if (outline is null) { return null; }

            var filterFace = new BoundingBoxIntersectsFilter(outline);
            var oCollector = new FilteredElementCollector(document);
            oCollector.WherePasses(filterFace);

            if (justNotElementTypes)
            {
                oCollector.WhereElementIsNotElementType();
            }

            return oCollector;
        }

        /// <summary>
        /// Matches instances of the given class, excluding element types. Any failure returns null.
        /// </summary>
        public static FilteredElementCollector? GetFilteredElementCollectorByClass(Document document, Type type)
        {
            try
            {
                var oCollector = new FilteredElementCollector(document);
                oCollector.OfClass(type).WhereElementIsNotElementType();
                return oCollector;
            }
            catch (Exception e)
            {
            }
            return null;
        }
    }
}
