using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;

namespace Tallenex.MELVOTOR.Geometry
{
    public static class CurveArrayUtils
    {
        public static List<Curve> ConvertToList(this CurveArray curves)
        {
            return curves.Cast<Curve>().ToList();
        }

        /// <summary>
        /// The model curves of all the profiles.
        /// </summary>
        public static List<ModelCurve> ToList(this ModelCurveArrArray profiles)
        {
            return profiles.Cast<ModelCurveArray>().SelectMany(p => p.Cast<ModelCurve>()).ToList();
        }

        /// <summary>
        /// The curves' end points (and with withMiddlePoints their middle points), without repeats
        /// when distinct is set.
        /// </summary>
        public static List<XYZ> GetAllPoints(List<Curve> curves, bool withMiddlePoints, bool distinct)
        {
            List<XYZ> points = curves.GetPointsOfCurves(withMiddlePoints);
            return distinct ? points.GetDistinctPoints() : points;
        }

        public static List<XYZ> GetPointsOfCurves(this List<Curve> curves, bool withMiddlePoints)
        {
            List<XYZ> points = new List<XYZ>();
            foreach (Curve curve in curves)
            {
                points.AddRange(curve.GetEndPoints());
                if (withMiddlePoints)
                {
                    points.Add(curve.GetMiddlePointOfCurve());
                }
            }
            return points;
        }

        /// <summary>
        /// The other curves with an end at one of the curve's ends (within the tolerance).
        /// </summary>
        public static List<Curve> GetConnectedCurvesOnEndsOfCurve(this List<Curve> curves, Curve curve, double tolerance)
        {
            List<XYZ> ends = curve.GetEndPoints();
            return curves.Where(c => c != curve && c.GetEndPoints().Any(p => ends.Any(e => e.IsAlmostEqualTo(p, tolerance)))).ToList();
        }

        /// <summary>
        /// The box round the curves' ends.
        /// </summary>
        public static Outline GetOutline(this List<Curve> curves)
        {
            List<XYZ> points = curves.GetPointsOfCurves(false);
            return new Outline(points.Aggregate(PointUtils.GetXYZMin), points.Aggregate(PointUtils.GetXYZMax));
        }
    }
}
