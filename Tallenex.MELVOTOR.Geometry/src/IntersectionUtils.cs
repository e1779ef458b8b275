using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;

namespace Tallenex.MELVOTOR.Geometry
{
    public static class IntersectionUtils
    {
        /// <summary>
        /// Where the line's unbounded extension crosses the plane; null when they are parallel.
        /// </summary>
        public static XYZ LinePlaneIntersection(Plane plane, Line line)
        {
            XYZ start = line.GetEndPoint(0);
            XYZ direction = line.Direction;
            double across = direction.DotProduct(plane.Normal);
            if (Math.Abs(across) < 1e-9)
            {
                return null;
            }
            return start + direction * ((plane.Origin - start).DotProduct(plane.Normal) / across);
        }

        /// <summary>
        /// Where the curve crosses the plane (the first crossing from its start); with
        /// onBoundedCurveOnly a line's crossing must lie between its ends. Null when there is none.
        /// </summary>
        public static XYZ CurvePlaneIntersection(Curve curve, Plane plane, bool onBoundedCurveOnly)
        {
            if (curve is Line line)
            {
                XYZ point = LinePlaneIntersection(plane, line);
                return point != null && (!onBoundedCurveOnly || line.Distance(point) < CurveUtils.Tolerance) ? point : null;
            }
            IList<XYZ> points = curve.Tessellate();
            for (int i = 1; i < points.Count; i++)
            {
                double a = (points[i - 1] - plane.Origin).DotProduct(plane.Normal), b = (points[i] - plane.Origin).DotProduct(plane.Normal);
                if (a * b <= 0 && a != b)
                {
                    return points[i - 1] + (points[i] - points[i - 1]) * (a / (a - b));
                }
            }
            return null;
        }

        /// <summary>
        /// Whether the curves meet (cross, touch or overlap) once both are projected onto the plane.
        /// </summary>
        public static bool IsCurvesIntersectingInAnyWayOnPlane(Curve curve1, Curve curve2, Plane plane)
        {
            Curve c1 = curve1.CurveProjectionOnPlane(plane) ?? curve1;
            Curve c2 = curve2.CurveProjectionOnPlane(plane) ?? curve2;
            return c1.Intersect(c2) != SetComparisonResult.Disjoint;
        }

        /// <summary>
        /// The faces the line meets, each with the point where it meets it.
        /// </summary>
        public static List<Tuple<Face, XYZ>> GetIntersectingFaces(Line line, List<Face> faces)
        {
            List<Tuple<Face, XYZ>> result = new List<Tuple<Face, XYZ>>();
            foreach (Face face in faces)
            {
                if (face.Intersect(line, out IntersectionResultArray results) == SetComparisonResult.Overlap)
                {
                    result.AddRange(results.Cast<IntersectionResult>().Select(r => new Tuple<Face, XYZ>(face, r.XYZPoint)));
                }
            }
            return result;
        }

        /// <summary>
        /// The points where the curve meets the element's faces; the faces met are put in faces,
        /// one for each point.
        /// </summary>
        public static List<XYZ> GetIntersections(Curve curve, Element element, ref List<Face> faces)
        {
            List<Tuple<Face, XYZ>> hits = new List<Tuple<Face, XYZ>>();
            foreach (Face face in FaceUtils.GetFacesAll(element))
            {
                if (face.Intersect(curve, out IntersectionResultArray results) == SetComparisonResult.Overlap)
                {
                    hits.AddRange(results.Cast<IntersectionResult>().Select(r => new Tuple<Face, XYZ>(face, r.XYZPoint)));
                }
            }
            faces = hits.Select(h => h.Item1).ToList();
            return hits.Select(h => h.Item2).ToList();
        }

        /// <summary>
        /// As GetIntersections, but an instance's faces are met in the family's own coordinates by
        /// the line taken there: the points are given back in the model, and t is the instance's
        /// transform (null for an element without one).
        /// </summary>
        public static List<XYZ> FindIntersectionsMethodEPP(Line line, Element element, ref List<Face> faces, Autodesk.Revit.ApplicationServices.Application application, ref Transform t)
        {
            List<Face> allFaces = FaceUtils.GetFacesAll(element, out Transform instanceTransform);
            t = instanceTransform;
            Line local = t == null ? line : TransformUtils.GetLineTransformed(t.Inverse, line);
            List<Tuple<Face, XYZ>> hits = GetIntersectingFaces(local, allFaces);
            faces = hits.Select(h => h.Item1).ToList();
            Transform toModel = t;
            return hits.Select(h => toModel == null ? h.Item2 : toModel.OfPoint(h.Item2)).ToList();
        }
    }
}
