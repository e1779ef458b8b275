using System;
using System.Collections.Generic;

using Autodesk.Revit.DB;

namespace Tallenex.MELVOTOR.Geometry
{
    public static class CurveUtils
    {
        /// <summary>
        /// Any failure, or a null curve, yields null.
        /// </summary>
        public static XYZ GetMiddlePointOfCurve(this Curve curve)
        {
            try
            {
                if (curve != null)
                {
                    // True makes 0.5 normalized, so this is halfway along the curve.
                    return curve.Evaluate(0.5, true);
                }
            }
            catch (System.Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Null for a null curve or a bad index.
        /// </summary>
        public static XYZ GetEndPoint(Curve curve, int index)
        {
            try
            {
                return curve.GetEndPoint(index);
            }
            catch (System.Exception)
            {
            }
            return null;
        }

        public static List<XYZ> GetEndPoints(this Curve curve)
        {
            return new List<XYZ> { curve.GetEndPoint(0), curve.GetEndPoint(1) };
        }

        public static double GetLength(Curve curve)
        {
            return curve.Length;
        }

        public static Curve GetGridCurve(Grid grid)
        {
            return grid.Curve;
        }

        public static Arc NewArc(XYZ end0, XYZ end1, XYZ pointOnArc)
        {
            return Arc.Create(end0, end1, pointOnArc);
        }

        /// <summary>
        /// Both ends at one height (within 0.0001).
        /// </summary>
        public static bool IsHorizontal(Curve curve)
        {
            return Math.Abs(curve.GetEndPoint(0).Z - curve.GetEndPoint(1).Z) < Tolerance;
        }

        /// <summary>
        /// Both ends over one point of plan (within 0.0001).
        /// </summary>
        public static bool IsCurveVertical(Curve curve)
        {
            XYZ d = curve.GetEndPoint(1) - curve.GetEndPoint(0);
            return Math.Abs(d.X) < Tolerance && Math.Abs(d.Y) < Tolerance;
        }

        /// <summary>
        /// The direction from the arc's centre to the point.
        /// </summary>
        public static XYZ GetArcNormalAtPoint(Arc arc, XYZ point)
        {
            return (point - arc.Center).Normalize();
        }

        /// <summary>
        /// Two lines on one straight line (parallel, and the ends of the second on the first's
        /// extension).
        /// </summary>
        public static bool IsCollinearCurves(Curve curve1, Curve curve2)
        {
            if (!(curve1 is Line line1) || !(curve2 is Line line2))
            {
                return false;
            }
            Line unbound = Line.CreateUnbound(line1.GetEndPoint(0), line1.Direction);
            return VectorUtils.IsVectorsEqualAnySide(line1.Direction, line2.Direction)
                   && unbound.Distance(line2.GetEndPoint(0)) < Tolerance && unbound.Distance(line2.GetEndPoint(1)) < Tolerance;
        }

        public static bool IsOnCurveByDistance(this Curve curve, XYZ point)
        {
            return curve.Distance(point) < Tolerance;
        }

        public static bool IsPointOnCurve(this Curve curve, XYZ point)
        {
            return curve.Distance(point) < 1e-6;
        }

        /// <summary>
        /// The same ends (in either order) and, for curves that are not lines, the same middle
        /// point, within the tolerance.
        /// </summary>
        public static bool IsCurvesEqualAnyDirection(Curve curve1, Curve curve2, double tolerance)
        {
            XYZ a0 = curve1.GetEndPoint(0), a1 = curve1.GetEndPoint(1), b0 = curve2.GetEndPoint(0), b1 = curve2.GetEndPoint(1);
            bool ends = a0.IsAlmostEqualTo(b0, tolerance) && a1.IsAlmostEqualTo(b1, tolerance) || a0.IsAlmostEqualTo(b1, tolerance) && a1.IsAlmostEqualTo(b0, tolerance);
            return ends && (curve1 is Line && curve2 is Line || GetMiddlePointOfCurve(curve1).IsAlmostEqualTo(GetMiddlePointOfCurve(curve2), tolerance));
        }

        /// <summary>
        /// A line made longer by the lengths at its start and end (negative lengths shorten it);
        /// other curves go through LenthenCurveArc.
        /// </summary>
        public static Curve LenthenCurve(Curve curve, double atStart, double atEnd)
        {
            return curve is Line line ? LineUtils.LengthenLine(line, atStart, atEnd) : LenthenCurveArc(curve, atStart, atEnd);
        }

        /// <summary>
        /// An arc made longer along its circle by the lengths at its start and end.
        /// </summary>
        public static Curve LenthenCurveArc(this Curve curve, double atStart, double atEnd)
        {
            if (!(curve is Arc arc))
            {
                return LenthenCurve(curve, atStart, atEnd);
            }
            XYZ x = (arc.GetEndPoint(0) - arc.Center).Normalize();
            XYZ y = arc.Normal.CrossProduct(x);
            double sweep = arc.Length / arc.Radius;
            return Arc.Create(arc.Center, arc.Radius, -atStart / arc.Radius, sweep + atEnd / arc.Radius, x, y);
        }

        /// <summary>
        /// The arc's perpendicular plane through the point: its normal is the arc's tangent there.
        /// With projectOnArc the point is first moved onto the arc.
        /// </summary>
        public static Plane GetPerpendicularPlaneOnArcInPoint(this Arc arc, XYZ point, bool projectOnArc)
        {
            XYZ onArc = projectOnArc ? arc.Project(point).XYZPoint : point;
            return Plane.CreateByNormalAndOrigin(arc.Normal.CrossProduct(onArc - arc.Center).Normalize(), onArc);
        }

        internal const double Tolerance = 0.0001;
    }
}
