/*
 * Static Revit geometry helpers for vectors, points, projections onto curves and faces,
 * intersections, edges, solids, grid curves and line creation. Nearly every method wraps its body
 * in a try block, logs any exception through DebugUtilities.WriteLine and then returns a fallback
 * (null, false, 0 or a caller-supplied default), so callers must check the result rather than
 * expect an exception. The methods keep no shared state and need no call order; they build on
 * class helpers such as GetPointProjected, GetVectorOfCurve and GetLocationCurveCurve. Closeness
 * tests use a fixed 0.001 distance, DoubleUtilities.IsDoublesEqual, or XYZ.IsAlmostEqualTo,
 * depending on the method.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Tallenex.Revit.LorroZo.Common.StorageClasses;
using Tallenex.Revit.LorroZo.Utilities;

namespace Tallenex.Revit.LorroZo.Common
{
    public partial class MyGeometry
    {
        #region GetVector...

        /// <exclude />
        public static XYZ GetVectorOfElementLocationLine(Element element)
        {
            try
            {
                // Fetches the element's location curve and turns it into a direction vector; any
                // failure in either step is logged and gives null.
                var curve = GetLocationCurveCurve(element);
				var vector = GetVectorOfCurve(curve);

                return vector;
            }
            catch (Exception ex) { DebugUtilities.WriteLine($@" GetVectorOfElementLocationLine(Element element)  ",ex); }
            return null;
        }

        #endregion

        #region ArePointsOnCurve

        /// <exclude />
        public static bool ArePointsOnCurve(Curve curve, List<XYZ> points)
        {
            try
            {
                // Stops at the first point not on the curve, so an empty list returns true; a null
                // list throws here and gives false.
                foreach (var point in points)
                {
                    if (!IsPointOnCurve(curve, point)) return false;
                }

                return true;
            }
            catch (Exception ex) { DebugUtilities.WriteLine($@" ArePointsOnCurve(Curve curve, List<XYZ> points)  ",ex); }
            return false;
        }

        /// <exclude />
        public static bool IsPointOnCurve1(Curve curve, XYZ point)
        {
            try
            {
                // Wraps IsPointOnCurve only to add the catch, turning an exception into false
                // instead of letting it escape.
                if (!IsPointOnCurve(curve, point)) return false;
                return true;
            }
            catch (Exception ex) { DebugUtilities.WriteLine($@" IsPointOnCurve1(Curve curve, XYZ point)  ",ex); }
            return false;
        }

        #endregion

        #region Distance

        /// <exclude />
        public static double GetDistance(XYZ p1, XYZ p2, double defaultValue)
        {
            try
            {
                // A null point throws here, and the caller's defaultValue comes back instead of a
                // distance.
                return p1.DistanceTo(p2);
            }
            catch (Exception ex) { DebugUtilities.WriteLine($@" GetDistance(XYZ p1, XYZ p2, double defaultValue)  ",ex); }
            return defaultValue;
        }

        #endregion

        #region GetPoint

        /// <exclude />
        public static XYZ GetPointRotated(XYZ point, XYZ origin, XYZ axis, double angle)
        {
            try
            {
                // Builds a rotation of angle radians about an axis through origin; for example,
                // point (1,0,0), origin (0,0,0), axis Z and angle π/2 give (0,1,0).
                var transform = Transform.CreateRotationAtPoint(axis, angle, origin);
                var pointRotated = transform.OfPoint(point);

                return pointRotated;
            }
            catch (Exception ex) { DebugUtilities.WriteLine($@" GetPointRotated(XYZ point, XYZ origin, XYZ axis, double angle)  ",ex); }
            return null;
        }

        #endregion


        #region Point On Face

        /// <exclude />
        public static List<Face> GetFacesOnPoint(Element element, XYZ point)
        {
            try
            {
                var facesOnPoint = new List<Face>();
				// Collects every face of the element, then keeps those whose projection of the
				// point lands within 0.001 of the point itself.
				var faces = GetFacesAll(element);
                foreach (var face in faces)
                {
                    // The inner try drops only the face whose projection fails, so one bad face
                    // does not lose the faces already found or still to test.
                    try
                    {
                        var newPoint = GetPointProjected(face, point);
                        // 0.001 is in model length units; a projection 0.0005 away counts as on
                        // the face, one 0.002 away does not.
                        if (point.DistanceTo(newPoint) < 0.001)
                        {
                            facesOnPoint.Add(face);
                        }
                    }
                    catch {
                    }
                }

                // Returns an empty list when no face matches, and null only when collecting the
                // faces fails.
                return facesOnPoint;
            }
            catch (Exception ex) { DebugUtilities.WriteLine($@" GetFacesOnPoint(Element element, XYZ point)  ",ex); }
            return null;
        }

        /// <exclude />
        public static List<Face> GetFacesOnPoint(List<Face> faces, XYZ point)
        {
            try
            {
                var facesOnPoint = new List<Face>();
                
                // Same test as the element overload, but over a caller-given face list; a null
                // list throws at the loop and gives null.
                foreach (var face in faces)
                {
                    try
                    {
                        var newPoint = GetPointProjected(face, point);
                        if (point.DistanceTo(newPoint) < 0.001)
                        {
                            facesOnPoint.Add(face);
                        }
                    }
                    catch
                    {
                    }
                }

                return facesOnPoint;
            }
            catch (Exception ex) { DebugUtilities.WriteLine($@" GetFacesOnPoint(List<Face> faces, XYZ point)  ",ex); }
            return null;
        }

        #endregion

        #region Filtering

        /// <exclude />
        public static bool IsAngle0(double angle)
        {
            try
            {
                // True for angles within 0.001 of 0 or of 2π; for example 6.2827 gives 2π − 6.2827
                // ≈ 0.0005 and counts as zero, while −2π gives 4π and does not.
                if (Math.Abs(angle) < 0.001 || Math.Abs(2*Math.PI - angle) <0.001) return true;
            }
            catch (Exception ex) { DebugUtilities.WriteLine($@" IsAngle0(double angle)  ",ex); }
            return false;
        }

        #endregion

        #region GetEdges

        /// <exclude />
        public static List<Edge> GetEdges(List<Face> faces)
        {
            try
            {
                var edges = new List<Edge>();
                // Flattens every edge loop of every face in order; there is no de-duplication, so
                // an edge shared by two faces can appear once per face.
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
            catch (Exception ex) { DebugUtilities.WriteLine($@" GetEdges(List<Face> faces)  ",ex); }
            return null;
        }

        /// <exclude />
        public static List<Edge> GetEdges(Face face)
        {
            try
            {
                var edges = new List<Edge>();
                // Includes the edges of all loops of the face, outer and inner, in loop order.
                foreach (EdgeArray edgeArray in face.EdgeLoops)
                {
                    foreach (Edge edge in edgeArray)
                    {
                        edges.Add(edge);
                    }
                }

                return edges;
            }
            catch (Exception ex) { DebugUtilities.WriteLine($@" GetEdges(Face face)  ",ex); }
            return null;
        }

        #endregion

        #region IsPointOnFace

        /// <exclude />
        public static bool IsPointOnFace(Face face, XYZ point)
        {
            // Unlike GetFacesOnPoint, this uses XYZ.IsAlmostEqualTo's own tolerance and has no try
            // block, so an exception from the projection reaches the caller.
            var projection = GetPointProjected(face, point);
            return projection != null && projection.IsAlmostEqualTo(point);
        }

        #endregion

        #region GetIntersections

        /// <exclude />
        public static List<XYZ> GetIntersections(Curve oCurve, Face oFace)
        {
            try
            {
                // Null at first; only read when the intersect result is Overlap.
                IntersectionResultArray results = null;
                var resultsList = new List<XYZ>();
                var intersect = oFace.Intersect(oCurve, out results);
                // Only Overlap yields points; any other comparison result returns an empty list,
                // not null.
                if (intersect == SetComparisonResult.Overlap)
                {
                    foreach (var result in results)
                    {
                        // Skips entries that are not IntersectionResult or that carry no point, so
                        // the list holds only real 3D hit points.
                        if (!(result is IntersectionResult)) continue;
                        if (((IntersectionResult)result).XYZPoint == null) continue;
                        resultsList.Add(((IntersectionResult)result).XYZPoint);
                    }
                }

                return resultsList;
            }
            catch (Exception ex) { DebugUtilities.WriteLine($@" GetIntersections(Autodesk.Revit.DB.Curve oCurve, Face oFace)  ",ex); }
            return null;
        }

        /// <exclude />
        public static void GetSolids(Element element, ref List<Solid> solids, bool recursive)
        {
            // Creates the list when the caller passes null, so the ref argument always holds a
            // list afterward; solids already in it are kept and new ones appended.
            if (solids == null) solids = new List<Solid>();
            var list = GetSolids(element);

            foreach (var solid in list)
            {
                solids.Add(solid);
            }

            // If Nested it too
            if (recursive)
            {
                // With recursive set, each sub-component of a family instance is walked with the
                // same list, so nested solids add to the parent's; non-instances stop here.
                var instance = element as FamilyInstance;
                if (instance != null)
                {
                    if (instance.SubComponents != null)
                    {
                        foreach (Element subAsElement in instance.SubComponents)
                        {
                            // No try block here: an exception from any level reaches the caller
                            // and the list keeps whatever was appended before it.
                            GetSolids(subAsElement, ref solids, recursive);
                        }
                    }
                }
            }
        }

        /// <exclude />
        public static List<PointAndFace> GetIntersections(Curve curve, Element element)
        {
            try
            {
                var result = new List<PointAndFace>();
                var facesOnPoints = new List<Face>();
				// The overload fills facesOnPoints through ref alongside the points; the pairing
				// below assumes both lists line up index by index.
				var points = GetIntersections(curve, element, ref facesOnPoints);
                // Pairs point i with face i; if the face list is shorter, the index throws and the
                // whole call returns null.
                for (var i = 0; i < points.Count; i++)
                {
                    var point = new PointAndFace(points[i], facesOnPoints[i]);

                    result.Add(point);
                }

                return result;
            }
            catch (Exception ex) { DebugUtilities.WriteLine($@" GetIntersections(Curve curve, Element element)  ",ex); }
            return null;
        }


        #endregion

        #region Points

        /// <exclude />
        public static XYZ GetMiddlePointOfCurve(Curve curve)
        {
            try
            {
                // Evaluates at normalized parameter 0.5, halfway through the curve's parameter
                // range; for a line this is the geometric midpoint.
                return curve.Evaluate(0.5, true);
            }
            catch (Exception ex) { DebugUtilities.WriteLine($@" GetMiddlePointOfCurve(Curve curve)  ",ex); }
            return null;
        }

        /// <exclude />
        public static XYZ GetMiddlePoint(XYZ point1, XYZ point2)
        {
            try
            {
                // Walks half the distance along the unit direction from point1; for example
                // (0,0,0) and (2,0,0) give distance 2, direction (1,0,0) and midpoint (1,0,0).
                var distance = point1.DistanceTo(point2);

                var vectorNormalized = (point2 - point1).Normalize();

                var middlePoint = (point1) + vectorNormalized * distance / 2;

                return middlePoint;
            }
            catch (Exception ex) { DebugUtilities.WriteLine($@" GetMiddlePoint(XYZ point1, XYZ point2)  ",ex); }
            return null;
        }

        #endregion

        #region Grid

        /// <exclude />
        public static Curve GetGridCurve(Element gridElement)
        {
            try
            {
                // Any element that is not a Grid returns null without logging.
                if (gridElement is Grid)
                    return GetGridCurve(gridElement as Grid);
            }
            catch (Exception ex) { DebugUtilities.WriteLine($@" GetGridCurve(Element gridElement)  ",ex); }
            return null;
        }

        /// <exclude />
        public static Curve GetGridCurve(Grid grid)
        {
            try
            {
                // Returns the grid's own curve object; a null grid or null curve gives null.
                if (grid != null && grid.Curve != null)
                    return grid.Curve;
            }
            catch (Exception ex) { DebugUtilities.WriteLine($@" GetGridCurve(Grid grid)  ",ex); }
            return null;
        }

        #endregion

        #region Create Lines

        /// <exclude />
        public static Line CreateLine(Document doc, XYZ p0, XYZ p1)
        {
            try
            {
                // A null document returns null; otherwise the bound line is built through the
                // application's creation object from p0 to p1.
                if (doc != null) return NewLineBound(doc.Application.Create, p0, p1);
            }
            catch (Exception ex) { DebugUtilities.WriteLine($@" CreateLine(Document doc, XYZ p0, XYZ p1)  ",ex); }
            return null;
        }

        /// <exclude />
        public static Line CreateLineUnbound(Document doc, XYZ p0, XYZ vector)
        {
            try
            {
                // Builds an unbound line through p0 along vector, with the same null-document rule
                // as CreateLine.
                if (doc != null) return NewLineUnbound(doc.Application.Create, p0, vector);
            }
            catch (Exception ex) { DebugUtilities.WriteLine($@" CreateLineUnbound(Document doc, XYZ p0, XYZ vector)  ",ex); }
            return null;
        }

        #endregion

        #region Vectors

        /// <exclude />
        public static XYZ AbsXYZ(XYZ vector)
        {
            try
            {
                // Makes every component non-negative; for example (−1,2,−3) becomes (1,2,3).
                return new XYZ(Math.Abs(vector.X), Math.Abs(vector.Y), Math.Abs(vector.Z));
            }
            catch (Exception ex) { DebugUtilities.WriteLine($@" AbsXYZ(XYZ vector)  ",ex); }
            return null;
        }

        /// <exclude />
        public static XYZ GetXYZMin(XYZ p1, XYZ p2)
        {
            try
            {
                // Component-wise minimum, the low corner of the box spanned by both points; for
                // example (1,5,2) and (3,0,4) give (1,0,2). Failures are swallowed without
                // logging.
                return new XYZ(Math.Min(p1.X, p2.X), Math.Min(p1.Y, p2.Y), Math.Min(p1.Z, p2.Z));
            }
            catch { }
            return null;
        }

        /// <exclude />
        public static XYZ GetXYZMax(XYZ p1, XYZ p2)
        {
            try
            {
                // Component-wise maximum; the same example gives (3,5,4). Failures return null
                // without logging.
                return new XYZ(Math.Max(p1.X, p2.X), Math.Max(p1.Y, p2.Y), Math.Max(p1.Z, p2.Z));
            }
            catch { }
            return null;
        }

        // In Radians
        /// <exclude />
        public static double GetAngle(XYZ vector1, XYZ vector2, double defaultValue)
        {
            try
            {
                // XYZ.AngleTo returns an unsigned angle in radians from 0 to π, so direction of
                // turn is lost; an exception gives the caller's defaultValue.
                var angle = vector1.AngleTo(vector2);
                return angle;
            }
            catch (Exception ex) { DebugUtilities.WriteLine($@" GetAngle(XYZ vector1, XYZ vector2, double defaultValue)  ",ex); }
            return defaultValue;
        }

        #endregion

        #region Two Points

        /// <exclude />
        public static bool IsTwoPointsEqual(XYZ p1, XYZ p2)
        {
            try
            {
                // Compares each coordinate separately with DoubleUtilities' tolerance, so all
                // three must match for true; a null point gives false.
                if (DoubleUtilities.IsDoublesEqual(p1.X, p2.X) && DoubleUtilities.IsDoublesEqual(p1.Y, p2.Y) && DoubleUtilities.IsDoublesEqual(p1.Z, p2.Z))
                {
                    return true;
                }
            }
            catch { }
            return false;
        }

        /// <exclude />
        public static XYZ GetCommonPointFirst(Curve curveMain, Curve curveSecond, int pointCount)
        {
            try
            {
                // Samples pointCount normalized parameters 0, 1/n, …, (n−1)/n; with pointCount 4
                // these are 0, 0.25, 0.5 and 0.75, so the end at 1 is never tested.
                var step = 1.0 / pointCount;

                // With pointCount 0 or less the loop never runs and null is returned.
                for (var i = 0; i < pointCount; i++)
                {
                    double value = step * i;
                    var pointMain = curveMain.Evaluate(value, true);
                    // Projects each sample on curveSecond and returns the first sample within
                    // 0.001 of its projection, so the result lies on curveMain.
                    var pointFace = GetPointProjected(curveSecond, pointMain);
                    if (pointMain.DistanceTo(pointFace) < 0.001)
                    {
                        return pointMain;
                    }
                }
            }
            catch (Exception ex) { DebugUtilities.WriteLine($@" GetCommonPointFirst(Curve curveMain, Curve curveSecond, int pointCount)  ",ex); }
            return null;
        }

        #endregion

        #region GeometryObject

        /// <exclude />
        public static Line GetLocationCurveCurveAsLineUnbound(Element element)
        {
            try
            {
                // Only a Line location passes; arcs and other curves give null.
                var line = GetLocationCurveCurve(element) as Line;

                if (line != null)
                {
                    // Works on a clone so making it unbound does not change the element's own
                    // location line.
                    var curve = line.Clone() as Line;
                    curve.MakeUnbound();
                    return curve;
                }
            }
            catch (Exception ex) { DebugUtilities.WriteLine($@" GetLocationCurveCurveAsLineUnbound(Element element)  ",ex); }
            return null;
        }

        /// <exclude />
        public static XYZ GetRealWallOrientation(Wall wall)
        {
            try
            {
                // Returns the wall's Orientation vector, and null for a null wall.
                if (wall != null)
                {
                    if (wall.Flipped)
                    {
                        return wall.Orientation;
                    }

                    return wall.Orientation;
                }
            }
            catch { }
            return null;
        }

        #endregion

        #region Compare

        /// <exclude />
        public static bool IsLinesPerpendicular(Line line, Curve wallLc)
        {
            try
            {
                // Perpendicular when the dot product of the two curve directions is zero within
                // DoubleUtilities' tolerance; failures give false.
                var dot = GetVectorOfCurve(line).DotProduct(GetVectorOfCurve(wallLc));
                if (DoubleUtilities.IsDoublesEqual(dot, 0))
                {
                    return true;
                }
            }
            catch { }
            return false;
        }

        /// <exclude />
        public static bool IsVectorsPerpendicular(XYZ vec1, XYZ vec2)
        {
            try
            {
                // Same zero-dot test on raw vectors; their lengths scale the dot product, so the
                // tolerance acts differently on non-unit vectors.
                var dot = vec1.DotProduct(vec2);
                if (DoubleUtilities.IsDoublesEqual(dot, 0))
                {
                    return true;
                }
            }
            catch { }
            return false;
        }

        #endregion

        #region Intersection Parts
        /// <exclude />
        public static bool IsCurvesIntersectingInAnyWay(Curve curve, Curve curve1)
        {
            try
            {
                IntersectionResultArray results;
                // True only if Intersect fills results, the result is one of the listed cases, and
                // results holds at least one entry; the first entry returns true at once.
                var intersect = curve.Intersect(curve1, out results);

                if (results != null)
                {
                    switch (intersect)
                    {
                            case SetComparisonResult.Disjoint:
                            case SetComparisonResult.Subset:
                            case SetComparisonResult.Superset:
                            case SetComparisonResult.Overlap:
                            case SetComparisonResult.Equal:
                            foreach (IntersectionResult result in results)
                            {
                                {
                                    return true;
                                }
                            }
                            break;
                    }
                }
            }
            catch (Exception ex) { DebugUtilities.WriteLine($@" GetIntersectPoints(Curve curve, Curve curve1)  ",ex); }
            return false;
        }
        /// <exclude />
        public static bool IsCurvesIntersectingInSubsetOrEqual(Curve curve, Curve curve1)
        {
            try
            {
                IntersectionResultArray results;
                // Same test as IsCurvesIntersectingInAnyWay but without Overlap in the accepted
                // cases, so an Overlap result gives false.
                var intersect = curve.Intersect(curve1, out results);

                if (results != null)
                {
                    switch (intersect)
                    {
                            case SetComparisonResult.Equal:
                            case SetComparisonResult.Subset:
                            case SetComparisonResult.Superset:
                            case SetComparisonResult.Disjoint:
                            foreach (IntersectionResult result in results)
                            {
                                {
                                    return true;
                                }
                            }
                            break;
                    }
                }
            }
            catch (Exception ex) { DebugUtilities.WriteLine($@" GetIntersectPoints(Curve curve, Curve curve1)  ",ex); }
            return false;
        }

        /// <exclude />
        public static List<XYZ> GetIntersectPointsReal(Curve curve, Curve curve1)
        {
            try
            {
                var points = new List<XYZ>();
                IntersectionResultArray results = null;
                // Collects the hit points only when the result is Overlap; other results, or null
                // results, return an empty list, and an exception returns null.
                var intersect = curve.Intersect(curve1, out results);

                if (results != null)
                {
                    if (intersect == SetComparisonResult.Overlap)
                    {
                        foreach (var result in results)
                        {
                            // Every entry is cast straight to IntersectionResult; entries with no
                            // point are skipped.
                            var point = ((IntersectionResult)result).XYZPoint;
                            if (point != null) points.Add(point);
                        }
                    }
                }

                return points;
            }
            catch (Exception ex) { DebugUtilities.WriteLine($@" GetIntersectPoints(Curve curve, Curve curve1)  ",ex); }
            return null;
        }

        #endregion

        #region ProjectionParts

        /// <exclude />
        public static bool IsPointCloserToPlaneThen(Plane plane, XYZ p0, XYZ p1)
        {
            try
            { 
                // Any null argument gives false without logging.
                if (plane != null && p0 != null && p1 != null)
                {
                    var pointProjection0 = PointProjectionOnPlane(plane, p0);
                    var pointProjection1 = PointProjectionOnPlane(plane, p1);
                    // Distances are taken from each point to its projection onto the plane, so
                    // they are the perpendicular distances.
                    var distance0 = p0.DistanceTo(pointProjection0);
                    var distance1 = p1.DistanceTo(pointProjection1);
                    // Ties count as closer, so equal distances within DoubleUtilities' tolerance
                    // also return true.
                    if (distance0 < distance1 || DoubleUtilities.IsDoublesEqual(distance0, distance1))
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex) { DebugUtilities.WriteLine($@" bool IsPointCloserToPlaneThen(Plane plane, XYZ p0, XYZ p1)  ",ex); }
            return false;
        }

        #endregion

        #region Vector - 2D

        /// <exclude />
        public static XYZ Get2DVector(XYZ p0, XYZ p1)
        {
            try
            {
                if (p0 != null && p1 != null)
                {
                    // Drops both points to Z = 0 before building the vector, so only the plan
                    // direction remains.
                    return GetVector(GetXYZWithZ(p0, 0), GetXYZWithZ(p1, 0));
                }
            }
            catch (Exception ex) { DebugUtilities.WriteLine($@"  XYZ Get2DVector(XYZ p0, XYZ p1)  ",ex); }
            return null;
        }

        /// <exclude />
        public static XYZ Get2DVector(Curve curve)
        {
            try
            {
                if (curve != null)
                {
                    // Uses the curve's two end points, so for an arc this is the chord in plan,
                    // not a tangent.
                    return Get2DVector(MyGeometry.GetEndPoint(curve, 0), MyGeometry.GetEndPoint(curve, 1));
                }
            }
            catch (Exception ex) { DebugUtilities.WriteLine($@"  XYZ Get2DVector(XYZ p0, XYZ p1)  ",ex); }
            return null;
        }

        /// <exclude />
        public static double Get2DDistance(XYZ p0, XYZ p1)
        {
            try
            {
                if (p0 != null && p1 != null)
                {
                    // Plan distance with heights ignored; for example (0,0,5) and (3,4,0) give 5.
                    // Null input or failure gives 0, the same as coincident points.
                    return GetXYZWithZ(p0, 0).DistanceTo(GetXYZWithZ(p1, 0));
                }
            }
            catch (Exception ex) { DebugUtilities.WriteLine($@"  double Get2DDistance(XYZ p0, XYZ p1)  ",ex); }
            return 0;
        }

        #endregion

        #region Lines

        /// <exclude />
        public static List<Curve> GetContinuosLinesFromCurveList(Autodesk.Revit.ApplicationServices.Application application, List<Curve> curveList)
        {
            // Lines Catcher: 
            var lines = GetLinesTessellated(application, curveList);

            // Retrieving Boundaries
            var obj = new ProceedLinesData(application, lines);
            // Tessellated lines are grouped into continuous chains; only the first group is
            // returned, and since there is no try block, any exception, including from an empty
            // result, reaches the caller.
            var continiosLinesList = obj.GetLinesContinuos();
            return continiosLinesList[0];
        }

        #endregion
    }
}
