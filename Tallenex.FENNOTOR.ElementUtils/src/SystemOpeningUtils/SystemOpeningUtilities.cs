/*
 * Measures Revit Opening elements, places a point for each one, and finds the openings that belong
 * to a host. Rectangular openings are measured from their two BoundaryRect corners. Other openings
 * are measured from the end points of their boundary curves, ordered along frame bottom-to-top and
 * left-to-right directions through a shared private helper and the point-list overload. Most
 * methods catch every exception and leave zero sizes, a null point or an empty list, but
 * GetOutline lets failures through.
 */
using Tallenex.FENNOTOR.Pelvodor.Utilities;
using Tallenex.FENNOTOR.Pelvodor.Utilities.Comparers;
using Tallenex.FENNOTOR.Pelvodor.Utilities.Extensions;
using Tallenex.MELVOTOR.Geometry;
using Tallenex.MELVOTOR.Geometry.Comparers;
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace Tallenex.FENNOTOR.ElementUtils.SystemOpeningUtils
{
    public class SystemOpeningUtilities
    {
        /// <summary>
        /// Only rectangular openings are measured. Any other opening, a null one, or a failure
        /// leaves both values at zero.
        /// </summary>
        public static void GetWidthAndHeight(Opening opening, ref double Width, ref double Height)
        {
            Width = 0;
            Height = 0;

            try
            {
                if (opening != null)
                {
                    if (opening.IsRectBoundary)
                    {
                        XYZ p1 = opening.BoundaryRect[1];
                        XYZ p2 = opening.BoundaryRect[0];

                        // Height is the vertical difference between the corners and width is the
                        // horizontal length of the diagonal, so corners (0,0,0) and (3,4,2) give
                        // height 2 and width 5.
                        Height = p1.Z - p2.Z;
                        var r = p1.Subtract(p2);
                        var xyz = r.GetXYZWithZ(0);
                        Width = xyz.GetLength();
                    }
                }
            }
            catch (System.Exception)
            {

            }
        }

        /// <summary>
        /// Wall hosts are measured as in the simpler overload. Other hosts have their rectangle
        /// corners mapped through the inverse of a floor-to-wall transform built from the two frame
        /// vectors. Non-rectangular openings go to the curve-based helper, and a null opening or a
        /// failure leaves zero.
        /// </summary>
        public static void GetWidthAndHeight(Opening opening, HostObject frameHost, ref double Width, ref double Height, XYZ frameBottomToTopVector, XYZ frameLeftToRight)
        {
            Width = 0;
            Height = 0;

            try
            {
                if (opening != null)
                {
                    if (opening.IsRectBoundary)
                    {
                        if (frameHost is Wall)
                        {
                            XYZ p1 = opening.BoundaryRect[1];
                            XYZ p2 = opening.BoundaryRect[0];

                            Height = p1.Z - p2.Z;
                            var r = p1.Subtract(p2);
                            var xyz = r.GetXYZWithZ(0);
                            Width = xyz.GetLength();
                        }
                        else
                        {
                            Transform tFloorProjectToWall = FloorUtils.GetFloorTransformToWallPossiton(frameBottomToTopVector, frameLeftToRight);
                            XYZ pT1 = tFloorProjectToWall.Inverse.OfPoint(opening.BoundaryRect[0]);
                            XYZ pT2 = tFloorProjectToWall.Inverse.OfPoint(opening.BoundaryRect[1]);

                            BoundingBoxUtils.FixBBoxMinMax(ref pT2, ref pT1);

                            // Absolute values keep the results non-negative whatever order the
                            // mapped corners end up in.
                            Height = System.Math.Abs(pT1.Z - pT2.Z);
                            var rT = pT1.Subtract(pT2);
                            var xyzT = rT.GetXYZWithZ(0);
                            Width = System.Math.Abs(xyzT.GetLength());
                        }
                    }
                    else
                    {
                        GetWidthHeigthtForNorRectBound(opening, frameBottomToTopVector, frameLeftToRight, out Width, out Height);
                    }
                }
            }
            catch (System.Exception)
            {

            }
        }

        /// <summary>
        /// Sorts all boundary end points along each frame direction and measures from the first to
        /// the last with GetDistance, using the horizontal part of the direction. The result is
        /// divided by the dot product of that normalized horizontal part with the full vector. For
        /// the unit direction (0.6, 0, 0.8) the divisor is 0.6, so a measured 3 becomes 5.
        /// </summary>
        private static void GetWidthHeigthtForNorRectBound(Opening opening, XYZ frameBottomToTopVector, XYZ frameLeftToRight, out double width, out double height)
        {
            var pList = opening.BoundaryCurves.ToList().SelectMany(x => x.GetEndPoints()).ToList();
            var comparer = new XYZ_ByDirectionComparer(frameBottomToTopVector);
            pList.Sort(comparer);
            height = pList.FirstOrDefault().GetDistance(pList.LastOrDefault(),
                frameBottomToTopVector.GetXYZWithZ(0).Normalize(),
                0);
            height = height / frameBottomToTopVector.GetXYZWithZ(0).Normalize().DotProduct(frameBottomToTopVector);

            comparer = new XYZ_ByDirectionComparer(frameLeftToRight);
            pList.Sort(comparer);
            width = pList.FirstOrDefault().GetDistance(pList.LastOrDefault(), frameLeftToRight.GetXYZWithZ(0).Normalize(), 0);
            width = width / frameLeftToRight.GetXYZWithZ(0).Normalize().DotProduct(frameLeftToRight);
        }

        /// <summary>
        /// A rectangular opening gives the point halfway across the horizontal part of its
        /// diagonal, at the Z of BoundaryRect[0], so corners (0,0,0) and (4,2,3) give (2,1,0).
        /// Other openings start from the middle of their boundary end points, which is kept unless
        /// both directions are given. A null opening or a failure returns null.
        /// </summary>
        public static XYZ GetLocationPoint(Opening opening, XYZ widthDirection = null, XYZ heightDirection = null)
        {
            XYZ locationPoint = null;

            try
            {
                if (opening != null)
                {
                    if (opening.IsRectBoundary)
                    {
                        XYZ p2 = opening.BoundaryRect[0];
                        XYZ p1 = opening.BoundaryRect[1];

                        var r = p1.Subtract(p2);
                        var xyz = r.GetXYZWithZ(0);

                        locationPoint = p2 + xyz.Divide(2);
                    }
                    else
                    {
                        var pList = opening.BoundaryCurves.ToList().SelectMany(x => x.GetEndPoints()).ToList();

                        locationPoint = pList.GetMiddlePoint();

                        double width = 0;
                        double height = 0;

                        if (widthDirection != null && heightDirection != null)
                        {
                            // With both directions given, the point becomes the middle of the
                            // width extent, placed on the line through the first point after
                            // sorting along heightDirection.
                            locationPoint = GetLocationPoint(pList, heightDirection, widthDirection);

                            // When all boundary points share one Z, the point first moves half the
                            // height along the given height direction. The size is then measured
                            // again with both directions flattened to horizontal unit vectors, and
                            // the point moves back by half of that height along the flattened
                            // direction.
                            if (IsShaftLikeOpening(opening))
                            {            
                                GetWidthHeigthtForNorRectBound(opening, heightDirection, widthDirection, out width, out height);
                                locationPoint += (heightDirection * (height / 2));

                                heightDirection = heightDirection.GetXYZWithZ(0).Normalize();
                                widthDirection = widthDirection.GetXYZWithZ(0).Normalize();

                                GetWidthHeigthtForNorRectBound(opening, heightDirection, widthDirection, out width, out height);
                                locationPoint += (heightDirection.Negate() * (height / 2));
                            }
                        }
                    }
                }
            }
            catch (System.Exception)
            {

            }

            return locationPoint;
        }

        /// <summary>
        /// Sorts the points along heightVec and draws an unbounded line through the first one along
        /// widthVec. It then sorts along widthVec and returns the midpoint of the first and last
        /// points projected onto that line. The caller's list is reordered in place, and an empty
        /// list or any failure gives null.
        /// </summary>
        public static XYZ GetLocationPoint(List<XYZ> points, XYZ heightVec, XYZ widthVec)
        {
            XYZ locationPoint = null;

            try
            {
                var comparer = new XYZ_ByDirectionComparer(heightVec);
                points.Sort(comparer);
                var firstP = points.First();
                var firstLine = LineUtils.NewLineUnbound(firstP, widthVec);

                comparer = new XYZ_ByDirectionComparer(widthVec);
                points.Sort(comparer);

                locationPoint = ProjectionUtils.GetPointProjected(firstLine, points.First()).GetMiddlePoint(ProjectionUtils.GetPointProjected(firstLine, points.Last()));
            }
            catch { }

            return locationPoint;
        }

        /// <summary>
        /// True only when every boundary end point has the same Z under DoubleEqualityComparer, so
        /// the outline lies in one horizontal plane. A null opening, no curves or a failure give
        /// false.
        /// </summary>
        public static bool IsShaftLikeOpening(Opening opening)
        {
            try
            {
                if (opening != null && opening.BoundaryCurves != null)
                {
                    var distinctPoints = opening.BoundaryCurves.ToList().SelectMany(x => x.GetEndPoints()).Select(x => x.Z).Distinct(new DoubleEqualityComparer()).ToList();
                    int countPoints = distinctPoints.Count();
                    if (countPoints == 1)
                    {
                        return true;
                    }
                }
            }
            catch { }

            return false;
        }

        /// <summary>
        /// Collects non-type elements whose bounding boxes meet the host's box and keeps two kinds
        /// of Opening. The first kind is an Opening that the getHostElementCS callback maps to the
        /// host's id. The second kind has the tested category id and a box that intersects the
        /// host's box with zero tolerance. Returns null when the host has no bounding box, and a
        /// failure on one element skips only that element.
        /// </summary>
        public static List<Opening> GetHostedSystemOpenings(Element hostElement, System.Func<Element, Element> getHostElementCS)
        {
            var systemOpenings = new List<Opening>();

            try
            {
                var oBBoxHost = hostElement.get_BoundingBox(null);
                if (oBBoxHost == null)
                    return null;

                var ocRectHost = oBBoxHost.GetOutline();
                var filter = new BoundingBoxIntersectsFilter(ocRectHost);

                var oCollector = new FilteredElementCollector(hostElement.Document).WhereElementIsNotElementType();
                oCollector.WherePasses(filter);
                foreach (var oElementInRect in oCollector)
                {
                    try
                    {
                        if (oElementInRect is Opening)
                        {
                            Element oHost = getHostElementCS(oElementInRect);
                            // A match here skips the category test, so one pass never adds an
                            // opening twice.
                            if (oHost != null && oHost.Id == hostElement.Id)
                            {
                                systemOpenings.Add(oElementInRect as Opening); continue;
                            }

                            if (ElementIdExtensions.IntOrLong(oElementInRect.Category.Id) == -2000996)//systemOpenings
                            {
                                var oBBoxEl = BoundingBoxUtils.GetOutline(BoundingBoxUtils.GetBoundingBox(oElementInRect, null));
                                var oBBoxHostRevit = BoundingBoxUtils.GetOutline(BoundingBoxUtils.GetBoundingBox(hostElement, null));

                                if (oBBoxEl != null && oBBoxHostRevit != null && oBBoxHostRevit.Intersects(oBBoxEl, 0))
                                {
                                    systemOpenings.Add(oElementInRect as Opening);
                                }
                            }
                        }
                    }
                    catch
                    { }
                }
            }
            catch
            { }

            return systemOpenings;
        }

        /// <summary>
        /// Tries the beam dimensions first, and reads the parameters only when both values come
        /// back zero. It reads "d" and then "D", so "D" wins when both hold a double, and then adds
        /// twice "Cut Offset" to each value. For D = 0.5 and Cut Offset = 0.05, both results become
        /// 0.6.
        /// </summary>
        public static void GetWidthAndHeight(FamilyInstance oFamilyInstance, ref double width, ref double height)
        {
            width = 0;
            height = 0;
            try
            {
                BeamUtils.GetWidthAndHeight(oFamilyInstance, ref width, ref height);

                if (width.IsDoublesEqual(0) && height.IsDoublesEqual(0))
                {
                    var pUpd = oFamilyInstance.GetParameter("d");

                    if (pUpd != null && pUpd.HasValue && pUpd.StorageType == StorageType.Double)
                    {
                        width = height = pUpd.AsDouble();
                    }

                    pUpd = oFamilyInstance.GetParameter("D");

                    if (pUpd != null && pUpd.HasValue && pUpd.StorageType == StorageType.Double)
                    {
                        width = height = pUpd.AsDouble();
                    }

                    var pOffset = oFamilyInstance.GetParameter("Cut Offset");
                    if (pOffset != null && pOffset.HasValue && pOffset.StorageType == StorageType.Double)
                    {
                        width += pOffset.AsDouble() * 2;
                        height += pOffset.AsDouble() * 2;
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Has no catch, so a null opening or a failure in the curve outline reaches the caller,
        /// while rectangular openings use their two corners directly.
        /// </summary>
        public static Outline GetOutline(Opening opening)
        {
            if (opening.IsRectBoundary)
                return new Outline(opening.BoundaryRect[0], opening.BoundaryRect[1]);
            else
                return opening.BoundaryCurves.ToList().GetOutline();
        }
    }
}
