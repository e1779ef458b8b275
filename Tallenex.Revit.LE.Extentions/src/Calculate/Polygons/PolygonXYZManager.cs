/*
 * Reduces a room or space boundary to an enclosing rectangle. Boundary segments are read from the
 * spatial element, and their endpoints are collected, plus half and quarter points for arcs.
 * Points that match within 0.0001 on every axis are merged. The remaining points go through
 * PolygonXYZ's convex hull and then its FindSmallestBoundingRectangle, after being put in
 * counter-clockwise order. A separate helper returns the raw boundary curves as a CurveArray
 * instead of points.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;
using Tallenex.Revit.LE.Extentions.Common;

namespace Tallenex.Revit.LE.Extentions.Calculate.Polygons
{
    public class PolygonXYZManager
    {
        public static class XYZComparer
        {

            /// <summary>
            /// Two points match when each coordinate differs by less than 0.0001: (1, 2, 3) and
            /// (1.00005, 2, 3) match, while (1, 2, 3) and (1.0002, 2, 3) do not. The test is not
            /// transitive, so which points survive de-duplication can depend on their order.
            /// </summary>
            public static bool EqualsXYZ(XYZ a, XYZ b)
            {
                if (IsDoublesEqual(a.X, b.X) && IsDoublesEqual(a.Y, b.Y) && IsDoublesEqual(a.Z, b.Z))
                {
                    return true;
                }
                return false;
            }

            private static bool IsDoublesEqual(double a, double b)
            {
                var doubleError = 0.0001;
                if (Math.Abs(a - b) < doubleError)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Gets the boundary points, merges near-equal ones and hands them to GetRectange along
        /// with the element's document, returning its corner points.
        /// </summary>
        public List<XYZ> GetSpaceRectangle(SpatialElement spatialElement)
        {
            // Get boundary points
            var boundaryPoints = GetBoundryPoints(spatialElement);

            // Remove duplicates
            var boundaryPointsNoRepeat = new List<XYZ>();
            foreach (var point in boundaryPoints)
            {
                // A linear scan keeps the first of any near-equal points, which makes each pass
                // quadratic in the number of points.
                if (!boundaryPointsNoRepeat.Any(x => XYZComparer.EqualsXYZ(x, point)))
                    boundaryPointsNoRepeat.Add(point);
            }

            // Get rect points
            return GetRectange(boundaryPointsNoRepeat,spatialElement.Document);
        }

        public static List<XYZ> GetBoundryPoints(SpatialElement spatialElement)
        {
            List<XYZ> points = new List<XYZ>();
            SpatialElementBoundaryOptions spatialElementBoundaryOptions = new SpatialElementBoundaryOptions();
            // Default options are used. There is one inner list per boundary loop, so inner loops
            // such as holes add points too.
            IList<IList<BoundarySegment>> segmentsList = spatialElement.GetBoundarySegments(spatialElementBoundaryOptions);
            foreach (IList<BoundarySegment> segments in segmentsList)
            {
                foreach (BoundarySegment segment in segments)
                {
                    if (segment == null)
                        continue;

                    if (segment.Curve == null)
                        continue;

                    // Every segment adds both its endpoints, so a corner shared by two segments
                    // appears twice until the tolerance pass below merges it.
                    points.Add(MyGeometry.GetEndPoint(segment.Curve, 0));
                    points.Add(MyGeometry.GetEndPoint(segment.Curve, 1));

                    // An arc's endpoints alone would cut off its bulge, so its midpoint is added;
                    // further points on the arc itself follow the curve more closely.
                    if (segment.Curve.IsCyclic && segment.Curve is Arc)
                    {
                        var arc = segment.Curve as Arc;
                        if (arc != null)
                        {
                            // With normalized set to true, 0.5 is halfway along the arc, and 0.25
                            // and 0.75 are its quarter points.
                            var point = arc.Evaluate(0.5, true);
                            points.Add(point);
                            // Quarter points lie on the arc, so they never fall outside the boundary.
                            points.Add(arc.Evaluate(0.25, true));
                            points.Add(arc.Evaluate(0.75, true));
                        }
                    }
                }
            }

            var pointNoRepeat = new List<XYZ>();
            foreach(var point in points)
            {
                if (!pointNoRepeat.Any(x => XYZComparer.EqualsXYZ(x, point)))
                    pointNoRepeat.Add(point);
            }

            return pointNoRepeat;
        }

        /// <summary>
        /// Appends the curves of every loop, unsorted and unchanged, into one CurveArray, skipping
        /// null segments and null curves.
        /// </summary>
        public static CurveArray GetBoundryCurveArray(SpatialElement spatialElement)
        {
            CurveArray segmentCurves = new CurveArray();
            SpatialElementBoundaryOptions spatialElementBoundaryOptions = new SpatialElementBoundaryOptions();
            IList<IList<BoundarySegment>> segmentsList = spatialElement.GetBoundarySegments(spatialElementBoundaryOptions);
            foreach (IList<BoundarySegment> segments in segmentsList)
            {
                foreach (BoundarySegment segment in segments)
                {
                    if (segment == null)
                        continue;

                    if (segment.Curve == null)
                        continue;

                    segmentCurves.Append(segment.Curve);
                }
            }

            return segmentCurves;
        }


        public List<XYZ> GetRectange(List<XYZ> points, Document doc = null)
        {
            // Only hull points can touch a bounding rectangle, so the interior points are dropped
            // first.
            points = PolygonXYZ.MakeConvexHull(points);

            var polyTest = new PolygonXYZ(points.ToArray());
            polyTest._document = doc;
            // The points are reversed in place so the rectangle search always receives them in
            // counter-clockwise order.
            if (polyTest.PolygonIsOrientedClockwise())
            {
                Array.Reverse(polyTest.Points);
            }
            XYZ[] p = polyTest.FindSmallestBoundingRectangle();

            return p.ToList();
        }
    }
}
