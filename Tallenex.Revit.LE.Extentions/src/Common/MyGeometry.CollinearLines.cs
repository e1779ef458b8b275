/*
 * Helpers for Revit lines and curves: they merge lines that lie on one straight line, test
 * direction-based collinearity and shared endpoints, and find the nearest or farthest points and
 * curves. They also transform lines and points, flatten a line to Z = 0, and tell which side one
 * vector points to. Most methods catch every exception, log it through DebugUtilities and return
 * null, false or a default, so callers must check results instead of expecting throws. Nearly
 * every geometric test uses a fixed tolerance of 0.001, in model length units for distances and in
 * radians for angles. ConsolidateLines and GetLineConsolidated both build the merged line the same
 * way: take the point farthest from a known point, then the point farthest from that one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.Utilities;

namespace Tallenex.Revit.LE.Extentions.Common
{
    public partial class MyGeometry
    {
        public static XYZ GetVector(XYZ p0, XYZ p1)
        {
            try
            {
                // The direction runs from p0 towards p1, with length 1; if normalizing fails, the
                // catch logs it and the method returns null.
                return (p1 - p0).Normalize();
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" aaaa  ", e);
            }
            return null;
        }

        public static Solid CreateSolidByExtrusionGeometry(Application application, List<Curve> curvesList, double extrusionDist)
        {
            try
            {
                // The curves are first grouped into loops by GetCurveLoopList, then extruded along
                // the world +Z axis by extrusionDist; a failure at either step gives null.
                List<CurveLoop> curveLoopList = GetCurveLoopList(application, curvesList);
                Solid solid = GeometryCreationUtilities.CreateExtrusionGeometry(curveLoopList, XYZ.BasisZ, extrusionDist);
                return solid;
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" CreateSolidByExtrusionGeometry  ", e);
            }
            return null;
        }

        /// <summary>
        /// Get face and intersection point between curve and element.
        /// </summary>
        /// <param name="curve"></param>
        /// <param name="element"></param>
        /// <param name="points"></param>
        /// <param name="faces"></param>
        public static void GetFacesData(Curve curve, Element element, ref List<XYZ> points, ref List<Face> faces)
        {
            Application application = element.Document.Application;
            // The application is taken from the element's document and passed on;
            // FindIntersectionsMethod fills faces through its ref parameter and returns the
            // points, which replace whatever list the caller passed in points.
            points = FindIntersectionsMethod(curve, element, ref faces, application);
        }

        public static void GetFacesDataBottom(Curve curve, Element element, ref List<XYZ> points, ref List<Face> faces)
        {
            List<XYZ> p = null;
            List<Face> f = null;
            GetFacesData(curve, element, ref p, ref f);
            foreach (XYZ v in p)
            {
            }
        }

        /// <summary>
        /// Создаёт линию у подошвы исходной линии
        /// </summary>
        /// <param name="application"></param>
        /// <param name="line"></param>
        /// <returns></returns>
        public static Line GetHorizontalLineZ0(Application application, Line line)
        {
            XYZ p0 = GetEndPoint(line, 0);
            XYZ p1 = GetEndPoint(line, 1);
            // Only Z is dropped, so X and Y are kept and the result is the line's plan footprint
            // on the Z = 0 plane, with its start and end in the same order as the input.
            var p0ZeroZ = new XYZ(p0.X, p0.Y, 0);
            var p1ZeroZ = new XYZ(p1.X, p1.Y, 0);
            return NewLineBound(application.Create, p0ZeroZ, p1ZeroZ);
        }

        public static double GetDistanceByVector(XYZ point1, XYZ point2, XYZ vector, double defaultValue)
        {
            try
            {
                // Normalizing makes the angle test depend only on the direction from point1 to
                // point2, not on their distance apart.
                XYZ p2p1 = (point2 - point1).Normalize();
                double distance = point1.DistanceTo(point2);
                double angle = vector.AngleTo(p2p1);
                // The magnitude is always the plain distance, and only the sign depends on the
                // vector: it stays positive when point1→point2 is within 0.1 rad of vector. For
                // example, point1 (0,0,0), point2 (3,4,0) and vector (0.6,0.8,0) give 5, while
                // vector (-0.6,-0.8,0) gives -5; a perpendicular vector also gives a negative
                // result.
                if (angle > 0.1)
                    return distance * -1;
                return distance;
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" GetDistanceByVector(XYZ  point1,XYZ point2,XYZ vector, double defaultValue)  ", e);
            }
            // defaultValue is returned only when an exception was caught, for example from
            // normalizing or measuring the angle.
            return defaultValue;
        }

        public static Line GetLineConsolidated(Application application, Line line1, Line line2)
        {
            try
            {
                // Merging needs a shared endpoint within 0.001; lines that overlap or only touch
                // in their interiors give null here.
                XYZ commonPoint = GetCommonPoint(line1, line2);

                if (commonPoint == null)
                    return null;

                XYZ vector1 = GetVectorOfCurve(line1);
                XYZ vector2 = GetVectorOfCurve(line2);
                double angle = vector1.AngleTo(vector2);
                // The lines must be parallel or antiparallel within 0.001 rad, so a line that
                // doubles back over the other still passes this check.
                if (angle > 0.001 && Math.Abs(Math.PI - angle) > 0.001)
                    return null;

                XYZ curve1P0 = GetEndPoint(line1, 0);
                XYZ curve1P1 = GetEndPoint(line1, 1);
                XYZ curve2P0 = GetEndPoint(line2, 0);
                XYZ curve2P1 = GetEndPoint(line2, 1);

                var ptsCrude = new List<XYZ>();
                ptsCrude.Add(curve1P0);
                ptsCrude.Add(curve1P1);
                ptsCrude.Add(curve2P0);
                ptsCrude.Add(curve2P1);

                // The nearest point is the common point itself. The result runs between the
                // endpoint farthest from it and the endpoint farthest from that one.
                var ptsSorted = ptsCrude.Select(p => new { point = p, distance = (p - commonPoint).GetLength() })
                  .OrderBy(i => i.distance)
                  .Select(i => new { point = i.point, distance = i.distance })
                  .ToList();

                // Worked example: line1 (0,0)-(2,0) and line2 (2,0)-(5,0) share (2,0), whose
                // distances to the four endpoints are 2, 0, 0 and 3; lastPoint is (5,0), and the
                // point farthest from it in ptsCrude is (0,0), so the result is (0,0)-(5,0).
                XYZ lastPoint = ptsSorted[ptsSorted.Count - 1].point;
                XYZ firstPoint = GetMostDistantPoint(ptsCrude, lastPoint);
                Line newLine = NewLineBound(application.Create, firstPoint, lastPoint);

                // Final check: every one of the four input endpoints must project onto the new
                // line within 0.001, otherwise null is returned instead of a merged line that
                // would drift from the inputs.
                foreach (XYZ p in ptsCrude)
                {
                    XYZ newP = GetPointProjected(newLine, p);
                    double distance = newP.DistanceTo(p);
                    if (distance > 0.001)
                        return null;
                }
                return newLine;
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" GetLineConsolidated(Autodesk.Revit.ApplicationServices.Application application, Line line1, Line line2)  ", e);
            }
            return null;
        }

        private static XYZ GetCommonPoint(Line line1, Line line2)
        {
            try
            {
                XYZ curve1P0 = GetEndPoint(line1, 0);
                XYZ curve1P1 = GetEndPoint(line1, 1);

                XYZ curve2P0 = GetEndPoint(line2, 0);
                XYZ curve2P1 = GetEndPoint(line2, 1);

                // The four endpoint pairs are tried in this order, and the first match wins. The
                // point returned is always line1's endpoint, so two identical lines give line1's
                // start.
                if (curve1P0.DistanceTo(curve2P0) < 0.001)
                    return curve1P0;
                if (curve1P0.DistanceTo(curve2P1) < 0.001)
                    return curve1P0;
                if (curve1P1.DistanceTo(curve2P0) < 0.001)
                    return curve1P1;
                if (curve1P1.DistanceTo(curve2P1) < 0.001)
                    return curve1P1;
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" aaaa  ", e);
            }
            return null;
        }

        /// <summary>
        /// возвращат true если кривые лежат коллинеарно и находят точку соприкосновения - если есть
        /// </summary>
        /// <param name="element1"></param>
        /// <param name="element2"></param>
        /// <param name="commonPoint"></param>
        /// <returns></returns>
        public static bool IsCollinearLocationCurveCurves(Element element1, Element element2, ref XYZ commonPoint)
        {
            try
            {
                // commonPoint is cleared first, so the caller gets null on any failure, and also
                // when the curves are not both Lines.
                commonPoint = null;
                var curve1 = GetLocationCurveCurve(element1);
                var curve2 = GetLocationCurveCurve(element2);
                return IsCollinearCurves(curve1, curve2, ref commonPoint);
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" IsCollinearLocationCurveCurves(Element element1, Element element2, ref XYZ commonPoint)  ", e);
            }
            return false;
        }

        /// <summary>
        /// возвращат true если кривые лежат коллинеарно 
        /// </summary>
        /// <param name="curve1"></param>
        /// <param name="curve2"></param>
        /// <returns></returns>
        public static bool IsCollinearCurves(Curve curve1, Curve curve2)
        {
            // Without the null guard, the overload below would throw and log; here null input just
            // gives false.
            if (curve1 != null && curve2 != null)
            {
                XYZ commonPoint = null;
                return IsCollinearCurves(curve1, curve2, ref commonPoint);
            }
            return false;
        }

        /// <summary>
        /// возвращат true если кривые лежат коллинеарно и находят точку соприкосновения - если есть
        /// </summary>
        /// <param name="curve1"></param>
        /// <param name="curve2"></param>
        /// <param name="commonPoint"></param>
        /// <returns></returns>
        public static bool IsCollinearCurves(Curve curve1, Curve curve2, ref XYZ commonPoint)
        {
            try
            {
                // Vector1
                XYZ vector1 = GetVectorOfCurve(curve1);

                // Vector2
                XYZ vector2 = GetVectorOfCurve(curve2);

                // common point
                try
                {
                    // commonPoint is set only when both curves are Lines; for other curve types it
                    // keeps the value the caller passed in.
                    Line l1 = curve1 as Line;
                    Line l2 = curve2 as Line;
                    if (l1 != null && l2 != null)
                        commonPoint = GetCommonPoint(l1, l2);
                }
                catch { }

                // angle
                double angle = vector1.AngleTo(vector2);
                // AngleTo returns a value from 0 to π, so this accepts the same or the opposite
                // direction within 0.001 rad. The result depends only on the directions, so two
                // parallel lines that are offset from each other also return true.
                if (Math.Abs(angle) < 0.001 || Math.Abs(Math.PI - angle) < 0.001)
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" IsCollinearLocationCurveCurves(Element element1, Element element2, ref XYZ commonPoint)  ", e);
            }
            return false;
        }

        /// <summary>
        /// возвращат true если кривые лежат коллинеарно и находят точку соприкосновения - если есть
        /// </summary>
        /// <param name="element1"></param>
        /// <param name="element2"></param>
        /// <returns></returns>
        public static bool IsCollinearLocationCurveCurves(Element element1, Element element2)
        {
            XYZ commonPoint = null;
            // The common point is found but thrown away; this overload gives only the true or
            // false answer.
            return IsCollinearLocationCurveCurves(element1, element2, ref commonPoint);
        }

        public static XYZ GetMostDistantPoint(Curve c1, XYZ commonPoint)
        {
            try
            {
                XYZ resultPoint = GetEndPoint(c1, 0);
                double distance = commonPoint.DistanceTo(GetEndPoint(c1, 0));
                double distance2 = commonPoint.DistanceTo(GetEndPoint(c1, 1));
                // On a tie, endpoint 0 is kept, because only a strictly greater distance switches
                // to endpoint 1.
                if (distance2 > distance)
                    resultPoint = GetEndPoint(c1, 1);
                return resultPoint;
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" aaaa  ", e);
            }
            return null;
        }

        public static XYZ GetNearestPoint(Curve c1, XYZ commonPoint)
        {
            try
            {
                XYZ resultPoint = GetEndPoint(c1, 0);
                double distance = commonPoint.DistanceTo(GetEndPoint(c1, 0));
                double distance2 = commonPoint.DistanceTo(GetEndPoint(c1, 1));
                // On a tie, endpoint 0 is kept, because only a strictly greater distance to
                // endpoint 0 switches to endpoint 1.
                if (distance > distance2)
                    resultPoint = GetEndPoint(c1, 1);
                return resultPoint;
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" aaaa  ", e);
            }
            return null;
        }

        public static bool IsOnCurve(Curve curve1, Curve curve2)
        {
            try
            {
                // Only curve1's two endpoints are tested against curve2, each within 0.001 of its
                // projection. Points between the endpoints are never checked, so for a curved
                // curve1 the result reflects its ends only.
                XYZ p1 = GetPointProjected(curve2, GetEndPoint(curve1, 0));
                if (GetEndPoint(curve1, 0).DistanceTo(p1) > 0.001)
                    return false;
                XYZ p2 = GetPointProjected(curve2, GetEndPoint(curve1, 1));
                if (GetEndPoint(curve1, 1).DistanceTo(p2) > 0.001)
                    return false;
                return true;
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" aaaa  ", e);
            }
            return false;
        }

        public static XYZ GetCommonPoint(Element element1, Element element2)
        {
            try
            {
                // Both location curves are cast to Line, and the shared endpoint found, if any,
                // comes from element1's line.
                var c1 = GetLocationCurveCurve(element1) as Line;
                var c2 = GetLocationCurveCurve(element2) as Line;
                XYZ common = GetCommonPoint(c1, c2);

                return common;
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" GetCommonPoint(Element element1, Element element2)  ", e);
            }
            return null;
        }

        public static bool IsOnCurve(Curve curve, XYZ point)
        {
            try
            {
                XYZ p = GetPointProjected(curve, point);
                // A point counts as on the curve when its projection is within 0.001 of it; what
                // that projection covers, such as a bound or an unbound curve, depends on
                // GetPointProjected.
                if (p.DistanceTo(point) < 0.001)
                    return true;
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" IsOnCurve(Curve curve, XYZ point)  ", e);
            }
            return false;
        }

        public static XYZ GetMostDistantPoint(List<XYZ> points, XYZ point)
        {
            try
            {
                // OrderByDescending keeps the original order for equal distances, so ties return
                // the earliest point in the list; an empty list returns null through
                // FirstOrDefault.
                IEnumerable<XYZ> uniqueList = points.Select(p => new { point = p, distance = p.DistanceTo(point) })
                  .OrderByDescending(i => i.distance)
                  .Select(i => i.point);

                return uniqueList.FirstOrDefault();
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" aaaa  ", e);
            }
            return null;
        }

        public static List<Line> ConsolidateLines(Application application, List<Line> lines)
        {
            try
            {
                var result = new List<Line>();
                // ProceedLinesData wraps each input line with a Proceeded flag; each loop pass
                // handles one group, and the loop ends once every item is flagged.
                var max = new ProceedLinesData(application, lines);
                while (true)
                {
                    List<ProceedLinesDataItem> notProceededLines = max.Data.Where(e => e.Proceeded == false).ToList();

                    if (notProceededLines.Count == 0)
                        return result;

                    // The first unprocessed line is cloned and made unbound, so it stands for its
                    // whole infinite carrier line. The group therefore collects all collinear
                    // unprocessed lines, even ones separated by gaps.
                    var first = (Curve)notProceededLines[0].Line.Clone() as Line;
                    first.MakeUnbound();

                    // A line joins the group only if both of its endpoints lie within 0.001 of the
                    // unbound carrier. The first line normally matches itself, which keeps First()
                    // below from throwing and makes sure each pass flags at least one item.
                    var onFirstLine = notProceededLines.Select(a => new
                    {
                        item = a,
                        p0 = GetEndPoint(a.Line, 0)
                    }).Select(a => new
                    {
                        start = a,
                        p1 = GetEndPoint(a.item.Line, 1)
                    }).Select(a => new
                    {
                        ends = a,
                        p0OnLine = IsOnCurve(first, a.start.p0)
                    }).Select(a => new
                    {
                        checkedStart = a,
                        p1OnLine = IsOnCurve(first, a.ends.p1)
                    }).Where(a => a.checkedStart.p0OnLine && a.p1OnLine);

                    // ConsolidateLine if possible
                    var resultColinear = onFirstLine.Select(a => new
                    {
                        p0 = a.checkedStart.ends.start.p0,
                        p1 = a.checkedStart.ends.p1,
                        item = a.checkedStart.ends.start.item
                    });

                    var pointList = new List<XYZ>();
                    // resultColinear is a lazy query, so this First() and the foreach below each
                    // run the endpoint tests again. Its source, notProceededLines, is a fixed
                    // list, so flagging items during the loop does not shrink the group being
                    // read.
                    XYZ commonPoint = resultColinear.First().p0;
                    foreach (var resultCol1 in resultColinear)
                    {
                        pointList.Add(resultCol1.p0);
                        pointList.Add(resultCol1.p1);

                        // отметить проверенные линии
                        resultCol1.item.Proceeded = true;
                    }

                    // The span's ends: the point farthest from the first line's start, then the
                    // point farthest from that. For example, (0,0)-(1,0) and (3,0)-(4,0) give
                    // (4,0) and then (0,0), so the result is (0,0)-(4,0), with the gap bridged.
                    XYZ point1 = GetMostDistantPoint(pointList, commonPoint);
                    XYZ point2 = GetMostDistantPoint(pointList, point1);

                    var resultLine = NewLineBound(application.Create, point1, point2);
                    // Each pass adds one merged line. If any pass throws, the whole method returns
                    // null, not the lines merged so far.
                    result.Add(resultLine);
                }
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" aaaa  ", e);
            }
            return null;
        }

        /// <summary>
        /// Возвращает сторону, куда направлен другой вектор:
        /// right
        /// left
        /// undefined
        /// </summary>
        /// <param name="mainVector"></param>
        /// <param name="sideVector"></param>
        /// <returns></returns>
        public static VectorDirection GetVectorDirection(XYZ mainVector, XYZ sideVector)
        {
            // для решения проблемы нужна ось нормали
            var normal = new XYZ(0, 0, 1);
            var result = VectorDirection.Undefined;
            // AngleOnPlaneTo measures counterclockwise around +Z, in the range [0, 2π), so only
            // the XY directions matter.
            double angle = mainVector.AngleOnPlaneTo(sideVector, normal);
            // Vectors that are parallel or antiparallel within 0.001 rad have no side and return
            // Undefined.
            if (Math.Abs(angle) < 0.001 || Math.Abs(angle - Math.PI) < 0.001)
                return VectorDirection.Undefined;
            
            // Angles above π mean the side vector turns clockwise, giving Right. For example, main
            // (1,0,0) and side (0,-1,0) give 3π/2, so Right; side (0,1,0) gives π/2, so Left.
            if (angle > Math.PI)
                return VectorDirection.Right;
            
            if (angle < Math.PI)
                return VectorDirection.Left;
            
            return result;
        }

        public static Line GetLineTransformed(Document document, Transform transform, Line line)
        {
            try
            {
                XYZ p1 = GetEndPoint(line, 0);
                XYZ p2 = GetEndPoint(line, 1);

                // Only the two endpoints are transformed, and a new bound line is built between
                // them; the input line itself is not changed.
                XYZ pr1 = transform.OfPoint(p1);
                XYZ pr2 = transform.OfPoint(p2);

                Line newLine = NewLineBound(document.Application.Create, pr1, pr2);
                return newLine;
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" GetLineTransformed(Document document, Transform transform, Line line)  ", e);
            }
            return null;
        }

        public static XYZ GetPointTransformed(Transform transform, XYZ point)
        {
            try
            {
                // The transform moves the point as a position, including translation; on failure
                // the catch logs it and null is returned.
                XYZ transformedPoint = transform.OfPoint(point);
                return transformedPoint;
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" GetLineTransformed(Document document, Transform transform, Line line)  ", e);
            }
            return null;
        }

        public static Curve GetNearestCurve(List<Curve> curves, XYZ point, ref XYZ foundPoint)
        {
            try
            {
                // These early returns happen before foundPoint is reset, so for null or empty
                // input foundPoint keeps the caller's value.
                if (curves == null)
                    return null;
                if (curves.Count == 0)
                    return null;
                var maxDistance = double.MaxValue;
                Curve foundCurve = null;
                foundPoint = null;
                foreach (Curve curve in curves)
                {
                    XYZ p = GetPointProjected(curve, point);
                    double currentLength = point.DistanceTo(p);
                    // Strict less-than keeps the first curve on ties. For example, with point
                    // (0,0,5) and curves projecting it to distances 3 and 3, the first curve and
                    // its projected point are returned.
                    if (currentLength < maxDistance)
                    {
                        foundCurve = curve;
                        foundPoint = p;
                        maxDistance = currentLength;
                    }
                }
                return foundCurve;
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" aaaa  ", e);
            }
            return null;
        }

        /// <summary>
        /// Находит смещение между точкой вдоль FacingOrientation POINT
        /// </summary>
        /// <param name="fi"></param>
        /// <param name="roomFirst"></param>
        /// <returns></returns>
        public static XYZ GetVector2SpaceElement(FamilyInstance fi, bool roomFirst)
        {
            try
            {
                // Without a location point, the method skips both probes and returns null.
                XYZ point = GetLocationPointPoint(fi);
                if (point != null)
                {
                    var fici = new ElementInfoCS(fi, true);
                    // se is the room or space tied to the instance itself, with roomFirst deciding
                    // which kind is looked up first. If it is null, reading se.UniqueId below
                    // throws, the catch logs it, and the method returns null.
                    SpatialElement se = ElementInfoCS.GetSpatialElement(fici, roomFirst);
                    XYZ facingOrientation = fi.FacingOrientation;
                    // The probe sits 2 internal length units in front of the instance. If a
                    // spatial element found there is the instance's own room or space (same
                    // UniqueId), the facing direction points into it.
                    XYZ p1 = point + facingOrientation * 2d;
                    List<SpatialElement> spatialElementsAtPoint = ElementInfoCS.GetSpatialElementsAtPoint(fi.Document, p1, 2d);
                    foreach (SpatialElement spatialElement in spatialElementsAtPoint)
                    {
                        if (spatialElement.UniqueId == se.UniqueId)
                            return facingOrientation;
                    }

                    // Otherwise the opposite side is probed the same way. If neither probe
                    // matches, the method returns null.
                    XYZ facingOrientation2 = fi.FacingOrientation * -1d;
                    XYZ p2 = point + facingOrientation2 * 2d;
                    List<SpatialElement> spatialElementsAtPoint2 = ElementInfoCS.GetSpatialElementsAtPoint(fi.Document, p2, 2d);
                    foreach (SpatialElement spatialElement in spatialElementsAtPoint2)
                    {
                        if (spatialElement.UniqueId == se.UniqueId)
                            return facingOrientation2;
                    }
                }
            }
            catch (Exception e)
            {
                DebugUtilities.WriteLine(" aaaa  ", e);
            }
            return null;
        }
    }
}
