using System;
using Autodesk.Revit.DB;

namespace Tallenex.Revit.LE.Extentions.Calculate.Intersections
{
    /// <summary>
    /// Whether a segment meets an axis-aligned box.
    /// </summary>
    public static class IntersectUtil
    {
        /// <summary>
        /// Whether the segment from lineStart to lineEnd meets the box from boxMin to boxMax; the
        /// point is where it enters the box (null when it misses).
        /// </summary>
        public static bool IsLineIntersectingBox(XYZ boxMin, XYZ boxMax, XYZ lineStart, XYZ lineEnd, out XYZ intersectionPoint)
        {
            intersectionPoint = null;
            double tMin = 0, tMax = 1;
            XYZ direction = lineEnd - lineStart;
            for (int axis = 0; axis < 3; axis++)
            {
                double start = Coordinate(lineStart, axis), d = Coordinate(direction, axis);
                double min = Math.Min(Coordinate(boxMin, axis), Coordinate(boxMax, axis)), max = Math.Max(Coordinate(boxMin, axis), Coordinate(boxMax, axis));
                if (Math.Abs(d) < 1e-12)
                {
                    if (start < min || start > max)
                        return false;
                    continue;
                }
                double t1 = (min - start) / d, t2 = (max - start) / d;
                tMin = Math.Max(tMin, Math.Min(t1, t2));
                tMax = Math.Min(tMax, Math.Max(t1, t2));
                if (tMin > tMax)
                    return false;
            }
            intersectionPoint = lineStart + direction * tMin;
            return true;
        }

        private static double Coordinate(XYZ point, int axis)
        {
            return axis == 0 ? point.X : axis == 1 ? point.Y : point.Z;
        }
    }
}
