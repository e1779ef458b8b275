using Autodesk.Revit.DB;

namespace Tallenex.MELVOTOR.Geometry
{
    public static class ProjectionUtils
    {
        /// <summary>
        /// The curve's point nearest to the point; null when there is none.
        /// </summary>
        public static XYZ GetPointProjected(this Curve curve, XYZ point)
        {
            return curve.Project(point)?.XYZPoint;
        }

        /// <summary>
        /// The vector without its part along the normal.
        /// </summary>
        public static XYZ VectorProjectionOnPlane(XYZ vector, XYZ normal)
        {
            XYZ n = normal.Normalize();
            return vector - n * vector.DotProduct(n);
        }

        public static XYZ PointProjectionOnPlane(this Plane plane, XYZ point)
        {
            return point - plane.Normal * (point - plane.Origin).DotProduct(plane.Normal);
        }

        /// <summary>
        /// A line or arc projected onto the plane; null for other curves and for a curve that
        /// projects to a point or (for an arc) to a line.
        /// </summary>
        public static Curve CurveProjectionOnPlane(this Curve curve, Plane plane)
        {
            try
            {
                XYZ p0 = PointProjectionOnPlane(plane, curve.GetEndPoint(0));
                XYZ p1 = PointProjectionOnPlane(plane, curve.GetEndPoint(1));
                if (curve is Line)
                {
                    return Line.CreateBound(p0, p1);
                }
                if (curve is Arc)
                {
                    return Arc.Create(p0, p1, PointProjectionOnPlane(plane, CurveUtils.GetMiddlePointOfCurve(curve)));
                }
            }
            catch (System.Exception)
            {
            }
            return null;
        }
    }
}
