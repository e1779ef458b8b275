// Stand-in for the CAD host's API type HermiteSpline.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    /// <summary>A smooth curve through its control points; here it is followed as the polyline
    /// through them, the raw parameter running from 0 at the first point to 1 at the last.</summary>
    public class HermiteSpline : Curve
    {
        public static HermiteSpline Create(IList<XYZ> controlPoints, bool periodic) => new HermiteSpline(controlPoints, periodic);

        internal HermiteSpline(IList<XYZ> controlPoints, bool periodic)
        {
            ControlPoints = new List<XYZ>(controlPoints);
            IsPeriodic = periodic;
        }

        public IList<XYZ> ControlPoints { get; }
        public bool IsPeriodic { get; }

        public override XYZ GetEndPoint(int index) => index == 0 ? ControlPoints[0] : ControlPoints[ControlPoints.Count - 1];

        public override XYZ Evaluate(double parameter, bool normalized)
        {
            double t = System.Math.Max(0, System.Math.Min(1, parameter)) * (ControlPoints.Count - 1);
            int i = System.Math.Min((int)t, ControlPoints.Count - 2);
            return ControlPoints[i] + (ControlPoints[i + 1] - ControlPoints[i]) * (t - i);
        }

        public override IList<XYZ> Tessellate() => new List<XYZ>(ControlPoints);
        public override Curve CreateTransformed(Transform transform) => new HermiteSpline(((List<XYZ>)ControlPoints).ConvertAll(transform.OfPoint), IsPeriodic);
    }
}
