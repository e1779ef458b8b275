/*
 * Turns a room or space boundary into a set of distinct points and fits the smallest bounding
 * rectangle around them. GetBoundryPoints reads the boundary segments, takes each curve's end
 * points plus two extra points for cyclic arcs, and drops near-duplicates using XYZComparer.
 * GetRectange builds the convex hull of those points, makes it counterclockwise and asks
 * PolygonXYZ for the minimal rectangle. GetBoundryCurveArray returns the raw boundary curves
 * instead of points.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tallenex.Revit.LorroZo.Common;

namespace Tallenex.Revit.LorroZo.Calculate.Polygons
{
    public class PolygonXYZManager
    {

        public static class XYZComparer
        {
            /// <summary>
            /// в Revit XYZ не перегружен EQUAL поэтому это делаю я
            /// </summary>
            public static bool EqualsXYZ(XYZ a, XYZ b)
            {
                // Two points count as equal when each coordinate differs by less than 0.0001. For
                // example, (1.0, 2.0, 0) and (1.00005, 2.0, 0) match, but (1.0, 2.0, 0) and
                // (1.0002, 2.0, 0) do not. The test is not transitive, so which points survive
                // de-duplication can depend on their order.
                if (IsDoublesEqual(a.X, b.X) && IsDoublesEqual(a.Y, b.Y) && IsDoublesEqual(a.Z, b.Z))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            /// <summary>
            /// Почему-то не всегда корректно работала проверка
            ///   1.028965678304073 == 1.0289656783040732 хотя видимо так не должно быть. 
            /// </summary>
            private static bool IsDoublesEqual(double a, double b)
            {
                if (Math.Abs(a - b) < 0.0001)
                {
                    return true;
                }                
                return false;
            }
        }

        public List<XYZ> GetSpaceRectangle(SpatialElement spatialElement)
        {
            List<XYZ> points = GetBoundryPoints(spatialElement);
            List<XYZ> endPoints = new List<XYZ>();
            foreach (var point in points)
            {
                // The first occurrence is kept, and any later point within tolerance of a kept
                // point is dropped.
                if (endPoints.Any(x => XYZComparer.EqualsXYZ(x, point)) == false)
                {
                    endPoints.Add(point);
                }
            }
            return GetRectange(endPoints, spatialElement.Document);

        }

        public static List<XYZ> GetBoundryPoints(SpatialElement spatialElement)
        {
            List<XYZ> spacePoints = new List<XYZ>();
            SpatialElementBoundaryOptions sbOptions = new SpatialElementBoundaryOptions();
            // Default boundary options are used, and every returned loop, outer or inner, is read.
            IList<IList<Autodesk.Revit.DB.BoundarySegment>> boundaries = spatialElement.GetBoundarySegments(sbOptions);
            foreach (IList<BoundarySegment> boundary in boundaries)
            {
                foreach (BoundarySegment arr in boundary)
                {
                    if (arr != null && arr.Curve != null)
                    {
                        // Adjacent segments share end points, and the de-duplication below
                        // collapses these shared points.
                        spacePoints.Add(MyGeometry.GetEndPoint(arr.Curve, 0));
                        spacePoints.Add(MyGeometry.GetEndPoint(arr.Curve, 1));
                        if (arr.Curve.IsCyclic && arr.Curve is Arc)
                        {
                            Arc arc = arr.Curve as Arc;
                            if (arc != null)
                            {
                                // A cyclic arc adds two points: its point at normalized parameter
                                // 0.5, and a second point shifted from it by the absolute-valued
                                // components of the vector from MyGeometry.GetVectorOfCurve.
                                XYZ pt_2 = arc.Evaluate(0.5, true);
                                spacePoints.Add(pt_2);
                                XYZ vector = MyGeometry.GetVectorOfCurve(arc);
                                vector = new XYZ(Math.Abs(vector.X), Math.Abs(vector.Y), Math.Abs(vector.Z));
                                pt_2 = pt_2 + (vector * 1);
                                spacePoints.Add(pt_2);
                            }
                        }
                    }
                }
            }
            List<XYZ> endPoints = new List<XYZ>();
            foreach (var point in spacePoints)
            {
                if (endPoints.Any(x => XYZComparer.EqualsXYZ(x, point)) == false)
                {
                    endPoints.Add(point);
                }
            }
            return endPoints;

        }

        public static CurveArray GetBoundryCurveArray(SpatialElement spatialElement)
        {
            // Curves from all loops go into one flat array, so the separate loops cannot be told
            // apart.
            CurveArray spacePoints = new CurveArray();
            SpatialElementBoundaryOptions sbOptions = new SpatialElementBoundaryOptions();
            IList<IList<Autodesk.Revit.DB.BoundarySegment>> boundaries = spatialElement.GetBoundarySegments(sbOptions);
            foreach (IList<BoundarySegment> boundary in boundaries)
            {
                foreach (BoundarySegment arr in boundary)
                {
                    if (arr != null && arr.Curve != null)
                    {                       
                        spacePoints.Append(arr.Curve);
                    }
                }
            }
            return spacePoints;

        }

        public List<XYZ> GetRectange(List<XYZ> points, Document doc = null)
        {
            points = PolygonXYZ.MakeConvexHull(points);
            PolygonXYZ poly = new PolygonXYZ(points.ToArray());
            poly._document = doc;
            // A clockwise hull is reversed, so FindSmallestBoundingRectangle always receives
            // counterclockwise points. The document is only attached to the polygon, and it may be
            // null.
            if (poly.PolygonIsOrientedClockwise()) Array.Reverse(poly.Points);
            XYZ[] rect = poly.FindSmallestBoundingRectangle();
            return rect.ToList();

        }



    }
}
