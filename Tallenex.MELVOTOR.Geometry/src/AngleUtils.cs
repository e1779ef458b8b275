using System;

using Autodesk.Revit.DB;

namespace Tallenex.MELVOTOR.Geometry
{
    public static class AngleUtils
    {
        /// <summary>
        /// The angle between the curves' chords, 0 to pi.
        /// </summary>
        public static double CurveAngle(Curve curve1, Curve curve2)
        {
            return (curve1.GetEndPoint(1) - curve1.GetEndPoint(0)).AngleTo(curve2.GetEndPoint(1) - curve2.GetEndPoint(0));
        }

        /// <summary>
        /// The angle between the direction and the level plane, 0 to pi/2.
        /// </summary>
        public static double SlopeAngle(XYZ direction)
        {
            return Math.Asin(Math.Min(1, Math.Abs(direction.Normalize().Z)));
        }

        /// <summary>
        /// The slope of the instance's location line; 0 when it has none.
        /// </summary>
        public static double GetAngleWithHorizontalPlain(FamilyInstance familyInstance)
        {
            Curve curve = LocationUtils.GetLocationCurveCurve(familyInstance);
            return curve is Line line ? SlopeAngle(line.Direction) : 0;
        }

        /// <summary>
        /// The angle between the line and the plane, 0 to pi/2; in degrees when asked.
        /// </summary>
        public static double GetAngleWithPlain(this Line line, Plane plane, bool inDegrees)
        {
            double angle = Math.Asin(Math.Min(1, Math.Abs(line.Direction.DotProduct(plane.Normal))));
            return inDegrees ? angle * 180 / Math.PI : angle;
        }
    }
}
