/*
 * Static geometry helpers over the Revit API: nearest points, approximate face midpoints, longest
 * edge loops, faces that touch a point, curve and face intersections, solid gathering and small
 * vector math. Most methods wrap their Revit calls in try/catch, log the exception through
 * DebugUtilities and return null, false or a caller-supplied default, so callers must check
 * results rather than catch. Several methods rely on other members of MyGeometry, chiefly
 * GetPointProjected, and point-on-geometry tests use a fixed 0.001 distance tolerance. The class
 * is static-only and keeps no shared state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.Common.StorageClasses;
using Tallenex.Revit.LE.Extentions.Utilities;
namespace Tallenex.Revit.LE.Extentions.Common
{
    public partial class MyGeometry
    {
        /// <summary>
        /// Pairs each candidate with its distance to point, sorts ascending and takes the first.
        /// OrderBy is stable, so on a tie the earlier list entry wins. An empty list gives null
        /// through FirstOrDefault. Example: point (0,0,0) with candidates (3,0,0) and (1,0,0) gives
        /// distances 3 and 1, so (1,0,0) is returned.
        /// </summary>
        public static XYZ GetNearestPoint(XYZ point, List<XYZ> points)
        {
            try
            {
                return (from p in points
                        select new { d = p.DistanceTo(point), p })
                        .OrderBy(bc => bc.d).Select(bc => bc.p).FirstOrDefault();
            }
            catch (Exception ex)
            {

                DebugUtilities.WriteLine(" GetNearestPoint(XYZ point, List<XYZ> points)  ", ex);
            }
            return null;
        }
        /// <summary>
        /// Same ranking as the XYZ overload but returns the whole PointAndElement. A null list or
        /// an entry with a null Point throws inside the query, so the result is null rather than
        /// the nearest valid entry.
        /// </summary>
        public static PointAndElement GetNearestPoint(XYZ point, List<PointAndElement> pointAndElements)
        {
            try
            {
                return (from p in pointAndElements
                        select new { d = p.Point.DistanceTo(point), p })
                        .OrderBy(bc => bc.d).Select(bc => bc.p).FirstOrDefault();
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine("  GetNearestPoint(XYZ point, List<PointAndElement> pointAndElements)  ", ex);
            }
            return null;
        }
        /// <summary>
        /// A null vector0 throws on the call and is logged, giving null.
        /// </summary>
        public static XYZ GetCrossProduct(XYZ vector0, XYZ vector1)
        {
            try
            {
                return vector0.CrossProduct(vector1);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetCrossProduct(XYZ vector0, XYZ vector1)  ", ex);
            }
            return null;
        }
        /// <summary>
        /// Approximates the middle of a face: it takes the first edge point p0, finds the edge
        /// point farthest from p0 and returns the midpoint of that pair, not an area centroid.
        /// Example: square corners (0,0,0), (2,0,0), (2,2,0), (0,2,0) give p0 (0,0,0), farthest
        /// (2,2,0) and result (1,1,0). An empty point list throws at points[0] and yields null.
        /// </summary>
        public static XYZ GetMiddlePointOfFace(Face face)
        {
            try
            {
                var points = GetPointsOfFaceEadges(face);
                var p0 = points[0];
                var res0 = (from ps in points
                            select new { dist = ps.DistanceTo(p0), ps })
                        .OrderByDescending(bc => bc.dist)
                        .Select(bc => bc.ps);
                var p1 = res0.FirstOrDefault();
                var mp = GetMiddlePoint(p0, p1);
                return mp;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetMiddlePointOfFace(Face face)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Sums ApproximateLength of every edge in each loop and keeps the loop with the largest
        /// total. maxLenth starts at -1, so the first loop is taken even when its length is zero,
        /// and the strict comparison keeps the earlier loop on ties. No exception handling here, so
        /// failures reach the caller.
        /// </summary>
        public static EdgeArray GetLongestEdgeLoop(EdgeArrayArray edgeArrayArray)
        {
            var maxLenth = -1.0;
            var retultEdgeArray = edgeArrayArray[0];
            foreach (EdgeArray loop in edgeArrayArray)
            {
                var length = 0.0;
                foreach (Edge line in loop)
                {
                    length = length + line.ApproximateLength;
                }
                if (length > maxLenth)
                {
                    maxLenth = length;
                    retultEdgeArray = loop;
                }
            }
            return retultEdgeArray;
        }
        /// <summary>
        /// Combines the element's location curve with GetVectorOfCurve; an element without a usable
        /// location curve ends up logged and returns null.
        /// </summary>
        public static XYZ GetVectorOfElementLocationLine(Element element)
        {
            try
            {
                var curve = GetLocationCurveCurve(element);
                return GetVectorOfCurve(curve);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetVectorOfElementLocationLine(Element element)  ", ex);
            }
            return null;
        }
        /// <summary>
        /// Stops at the first point that is not on the curve. An empty list returns true because
        /// the loop never runs; an exception returns false.
        /// </summary>
        public static bool ArePointsOnCurve(Curve curve, List<XYZ> points)
        {
            try
            {
                foreach (var point in points)
                {
                    if (IsPointOnCurve(curve, point) == false)
                    {
                        return false;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" ArePointsOnCurve(Curve curve, List<XYZ> points)  ", ex);
            }
            return false;
        }
        /// <summary>
        /// Gives the same answer as IsPointOnCurve but turns any exception from it into false
        /// instead of letting it propagate.
        /// </summary>
        public static bool IsPointOnCurve1(Curve curve, XYZ point)
        {
            try
            {
                if (IsPointOnCurve(curve, point) == false) { return false; }
                return true;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" IsPointOnCurve1(Curve curve, XYZ point)  ", ex);
            }
            return false;
        }

        /// <summary>
        /// defaultValue is returned when either point is null and DistanceTo throws.
        /// </summary>
        public static double GetDistance(XYZ p1, XYZ p2, double defaultValue)
        {
            try
            {
                return p1.DistanceTo(p2);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetDistance(XYZ p1, XYZ p2, double defaultValue)  ", ex);
            }
            return defaultValue;
        }
        /// <summary>
        /// Rotates point about an axis that passes through origin; angle is in radians, as Revit
        /// transforms expect.
        /// </summary>
        public static XYZ GetPointRotated(XYZ point, XYZ origin, XYZ axis, double angle)
        {
            try
            {
                var transform = Transform.CreateRotationAtPoint(axis, angle, origin);
                return transform.OfPoint(point);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetPointRotated(XYZ point, XYZ origin, XYZ axis, double angle)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Collects every face of the element whose projection of point lies within 0.001 of it, so
        /// a point on a shared edge or corner returns several faces. A face that fails to project
        /// is skipped by the inner catch, so one bad face does not abort the search; the outer
        /// catch gives null only when the face list itself cannot be obtained.
        /// </summary>
        public static List<Face> GetFacesOnPoint(Element element, XYZ point)
        {
            try
            {
                var facesOut = new List<Face>();
                var faces = GetFacesAll(element);
                foreach (var face in faces)
                {
                    try
                    {
                        var pOfFace = GetPointProjected(face, point);
                        if (point.DistanceTo(pOfFace) < 0.001)
                        {
                            facesOut.Add(face);
                        }
                    }
                    catch { }
                }
                return facesOut;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetFacesOnPoint(Element element, XYZ point)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Same test as the element overload, over a caller-supplied face list.
        /// </summary>
        public static List<Face> GetFacesOnPoint(List<Face> faces, XYZ point)
        {
            try
            {
                var facesOut = new List<Face>();
                foreach (var face in faces)
                {
                    try
                    {
                        var pOfFace = GetPointProjected(face, point);
                        if (point.DistanceTo(pOfFace) < 0.001)
                        {
                            facesOut.Add(face);
                        }
                    }
                    catch { }
                }
                return facesOut;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetFacesOnPoint(List<Face> faces, XYZ point)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Treats angles within 0.001 of either 0 or 2π as zero, so a full turn counts as no turn.
        /// Example: 6.2827 is about 0.0005 from 2π and returns true.
        /// </summary>
        public static bool IsAngle0(double angle)
        {
            try
            {
                if (Math.Abs(angle) < 0.001 || Math.Abs(Math.PI * 2 - angle) < 0.001)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" IsAngle0(double angle)  ", ex);
            }
            return false;
        }

        /// <summary>
        /// Flattens every edge loop of every face, including inner loops around openings. An edge
        /// shared by two faces in the list appears once per face, so the result can hold
        /// duplicates.
        /// </summary>
        public static List<Edge> GetEdges(List<Face> faces)
        {
            try
            {
                var edges = new List<Edge>();
                foreach (var face in faces)
                {
                    foreach (EdgeArray edgeArray in face.EdgeLoops)
                    {
                        foreach (Edge edge in edgeArray)
                        {
                            edges.Add(edge);
                        }
                    }
                }
                return edges;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetEdges(List<Face> faces)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Returns edges of all loops of one face, outer and inner, in loop order.
        /// </summary>
        public static List<Edge> GetEdges(Face face)
        {
            try
            {
                var edges = new List<Edge>();
                foreach (EdgeArray edgeArray in face.EdgeLoops)
                {
                    foreach (Edge edge in edgeArray)
                    {
                        edges.Add(edge);
                    }
                }
                return edges;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetEdges(Face face)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// No try/catch: exceptions from GetPointProjected reach the caller. The match uses
        /// IsAlmostEqualTo with Revit's default tolerance rather than the 0.001 distance used
        /// elsewhere here.
        /// </summary>
        public static bool IsPointOnFace(Face face, XYZ point)
        {
            var p = GetPointProjected(face, point);
            if (p != null && p.IsAlmostEqualTo(point))
            {
                return true;
            }
            return false;
        }

        public static List<XYZ> GetIntersections(Curve oCurve, Face oFace)
        {
            try
            {
                var ps = new List<XYZ>();
                IntersectionResultArray arrResult = null;
                var results = oFace.Intersect(oCurve, out arrResult);
                // Points are read only when the result is Overlap; any other comparison result
                // returns an empty list, not null.
                if (results == SetComparisonResult.Overlap)
                {
                    foreach (var result in arrResult)
                    {
                        // The result array enumerates as object, so each item is type-tested
                        // before the cast.
                        if (result is IntersectionResult)
                        {
                            var iResult = (IntersectionResult)result;
                            if (iResult.XYZPoint != null)
                            {
                                var p = iResult.XYZPoint;
                                ps.Add(p);
                            }
                        }
                    }
                }
                return ps;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetIntersections(Autodesk.Revit.DB.Curve oCurve, Face oFace)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Appends to the caller's list through ref; a null list is replaced by a new one first.
        /// With recursive set, each sub-component id is passed to the id-based overload with the
        /// same flag, so nested sub-components are gathered at every depth. No exception handling
        /// here.
        /// </summary>
        public static void GetSolids(Element element, ref List<Autodesk.Revit.DB.Solid> solids, bool recursive)
        {
            if (solids == null) { solids = new List<Solid>(); }
            var solidsToAdd = GetSolids(element);
            foreach (var solidToAdd in solidsToAdd)
            {
                solids.Add(solidToAdd);
            }
            if (recursive == true)
            {
                var fi = element as FamilyInstance;
                var subComponentsIds = SubComponentsUtilities.GetSubComponents(fi);
                if (subComponentsIds != null && subComponentsIds.Count > 0)
                {
                    foreach (var subComponentsId in subComponentsIds)
                    {
                        GetSolids(subComponentsId, ref solids, recursive);
                    }
                }
            }
        }

        /// <summary>
        /// Pairs points[i] with faces[i], relying on the ref overload filling faces in step with
        /// points, same count and order. If faces is shorter, the index throws and the whole result
        /// becomes null.
        /// </summary>
        public static List<PointAndFace> GetIntersections(Curve curve, Element element)
        {
            try
            {
                var pointsAndFace = new List<PointAndFace>();
                var faces = new List<Face>();
                var points = GetIntersections(curve, element, ref faces);
                for (int i = 0; i < points.Count; i++)
                {
                    var pointAndFace = new PointAndFace(points[i], faces[i]);
                    pointsAndFace.Add(pointAndFace);
                }
                return pointsAndFace;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetIntersections(Curve curve, Element element)  ", ex);
            }
            return null;
        }
        /// <summary>
        /// Evaluates at the middle of the normalized parameter range, which for a line is the point
        /// halfway between its ends.
        /// </summary>
        public static XYZ GetMiddlePointOfCurve(Curve curve)
        {
            try
            {
                return curve.Evaluate(0.5, true);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetMiddlePointOfCurve(Curve curve)  ", ex);
            }
            return null;
        }
        /// <summary>
        /// Walks half the distance along the unit direction from point1. Example: (0,0,0) and
        /// (4,0,0) give distance 4, direction (1,0,0) and midpoint (2,0,0).
        /// </summary>
        public static XYZ GetMiddlePoint(XYZ point1, XYZ point2)
        {
            try
            {
                var dist = point1.DistanceTo(point2);
                var vector = (point2 - point1).Normalize();
                var midPoint = point1 + vector * dist / 2;
                return midPoint;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetMiddlePoint(XYZ point1, XYZ point2)  ", ex);
            }
            return null;
        }
        /// <summary>
        /// Any element that is not a Grid returns null without logging.
        /// </summary>
        public static Autodesk.Revit.DB.Curve GetGridCurve(Element gridElement)
        {
            try
            {
                if (gridElement is Autodesk.Revit.DB.Grid)
                {
                    return GetGridCurve(gridElement as Autodesk.Revit.DB.Grid);
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetGridCurve(Element gridElement)  ", ex);
            }
            return null;
        }
        /// <summary>
        /// Returns null for a null grid or a grid without a curve.
        /// </summary>
        public static Autodesk.Revit.DB.Curve GetGridCurve(Autodesk.Revit.DB.Grid grid)
        {
            try
            {
                if (grid != null && grid.Curve != null)
                {
                    return grid.Curve;
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetGridCurve(Grid grid)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Builds a bound line from p0 to p1 through the document's application creation object; a
        /// null doc returns null without logging.
        /// </summary>
        public static Line CreateLine(Document doc, XYZ p0, XYZ p1)
        {
            try
            {
                if (doc != null)
                {
                    return NewLineBound(doc.Application.Create, p0, p1);
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" CreateLine(Document doc, XYZ p0, XYZ p1)  ", ex);
            }
            return null;
        }
        /// <summary>
        /// Builds an unbound line through p0 along vector; a null doc returns null.
        /// </summary>
        public static Line CreateLineUnbound(Document doc, XYZ p0, XYZ vector)
        {
            try
            {
                if (doc != null)
                {
                    return NewLineUnbound(doc.Application.Create, p0, vector);
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" CreateLineUnbound(Document doc, XYZ p0, XYZ vector)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Takes absolute values per component, so a direction and its reverse give the same
        /// result. Example: (-1,0,2) becomes (1,0,2).
        /// </summary>
        public static XYZ AbsXYZ(XYZ vector)
        {
            try
            {
                return new XYZ(Math.Abs(vector.X), Math.Abs(vector.Y), Math.Abs(vector.Z));
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" AbsXYZ(XYZ vector)  ", ex);
            }
            return null;
        }
        /// <summary>
        /// Component-wise minimum, the low corner of the axis-aligned box around both points.
        /// Example: (1,5,0) and (3,2,4) give (1,2,0). Exceptions are swallowed without logging.
        /// </summary>
        public static XYZ GetXYZMin(XYZ p1, XYZ p2)
        {
            try
            {
                return new XYZ(Math.Min(p1.X, p2.X), Math.Min(p1.Y, p2.Y), Math.Min(p1.Z, p2.Z));
            }
            catch
            {
            }
            return null;
        }
        /// <summary>
        /// Component-wise maximum, the high corner of that box. Example: (1,5,0) and (3,2,4) give
        /// (3,5,4). Exceptions are swallowed without logging.
        /// </summary>
        public static XYZ GetXYZMax(XYZ p1, XYZ p2)
        {
            try
            {
                return new XYZ(Math.Max(p1.X, p2.X), Math.Max(p1.Y, p2.Y), Math.Max(p1.Z, p2.Z));
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// AngleTo returns an unsigned angle in radians from 0 to π, so the result does not tell
        /// which way one vector turns to reach the other.
        /// </summary>
        public static double GetAngle(XYZ vector1, XYZ vector2, double defaultValue)
        {
            try
            {
                var angle = vector1.AngleTo(vector2);
                return angle;
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetAngle(XYZ vector1, XYZ vector2, double defaultValue)  ", ex);
            }
            return defaultValue;
        }

        /// <summary>
        /// Compares each coordinate through DoubleUtilities.IsDoublesEqual; a null point throws and
        /// is silently turned into false.
        /// </summary>
        public static bool IsTwoPointsEqual(XYZ p1, XYZ p2)
        {
            try
            {
                if (DoubleUtilities.IsDoublesEqual(p1.X, p2.X) && DoubleUtilities.IsDoublesEqual(p1.Y, p2.Y)
                    && DoubleUtilities.IsDoublesEqual(p1.Z, p2.Z))
                {
                    return true;
                }
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Samples curveMain at pointCount normalized parameters i/pointCount, projects each sample
        /// onto curveSecond and returns the first within 0.001. Example: pointCount 4 samples 0,
        /// 0.25, 0.5 and 0.75, so the end at 1 is never tested. For pointCount 0, x is infinity and
        /// the loop does not run, giving null.
        /// </summary>
        public static XYZ GetCommonPointFirst(Curve curveMain, Curve curveSecond, int pointCount)
        {
            try
            {
                var x = 1.0 / pointCount;
                for (int i = 0; i < pointCount; i++)
                {
                    var wight = x * i;
                    var pointMain = curveMain.Evaluate(wight, true);
                    var pointSecond = GetPointProjected(curveSecond, pointMain);
                    if (pointMain.DistanceTo(pointSecond) < 0.001)
                    {
                        return pointMain;
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" GetCommonPointFirst(Curve curveMain, Curve curveSecond, int pointCount)  ", ex);
            }
            return null;
        }
    }
}
