using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;

namespace Tallenex.MELVOTOR.Geometry
{
    public static class PointUtils
    {
        public static XYZ GetMiddlePoint(this XYZ point1, XYZ point2)
        {
            return (point1 + point2) / 2;
        }

        /// <summary>
        /// The average of the points.
        /// </summary>
        public static XYZ GetMiddlePoint(this List<XYZ> points)
        {
            return points.Aggregate(XYZ.Zero, (sum, p) => sum + p) / points.Count;
        }

        /// <summary>
        /// The points without repeats (points within 0.0001 are one), in their first order.
        /// </summary>
        public static List<XYZ> GetDistinctPoints(this List<XYZ> points)
        {
            List<XYZ> distinct = new List<XYZ>();
            foreach (XYZ point in points)
            {
                if (point != null && !distinct.Any(p => p.IsAlmostEqualTo(point, CurveUtils.Tolerance)))
                {
                    distinct.Add(point);
                }
            }
            return distinct;
        }

        public static XYZ GetXYZMin(XYZ p1, XYZ p2)
        {
            return new XYZ(Math.Min(p1.X, p2.X), Math.Min(p1.Y, p2.Y), Math.Min(p1.Z, p2.Z));
        }

        public static XYZ GetXYZMax(XYZ p1, XYZ p2)
        {
            return new XYZ(Math.Max(p1.X, p2.X), Math.Max(p1.Y, p2.Y), Math.Max(p1.Z, p2.Z));
        }

        public static XYZ GetXYZWithZ(this XYZ point, double z)
        {
            return new XYZ(point.X, point.Y, z);
        }

        /// <summary>
        /// How far the second point lies beyond the first along the direction (negative when
        /// behind); defaultValue when it cannot be worked out.
        /// </summary>
        public static double GetDistance(this XYZ point1, XYZ point2, XYZ direction, double defaultValue = 0)
        {
            try
            {
                return (point2 - point1).DotProduct(direction.Normalize());
            }
            catch (Exception)
            {
            }
            return defaultValue;
        }

        /// <summary>
        /// Whether the face's nearest point to the point lies within the tolerance.
        /// </summary>
        public static bool IsPointOnFace(this Face face, XYZ point, double tolerance)
        {
            IntersectionResult result = face.Project(point);
            return result != null && result.Distance <= tolerance;
        }
    }
}
