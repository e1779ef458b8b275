// Stand-in for the CAD host's API type Line.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    /// <summary>A straight segment, or an unbounded line through its origin; its raw parameter runs
    /// along its length.</summary>
    public class Line : Curve
    {
        private readonly XYZ start;
        private readonly XYZ end;

        private bool bound = true;

        private Line(XYZ start, XYZ end)
        {
            this.start = start;
            this.end = end;
        }

        public static Line CreateBound(XYZ endpoint1, XYZ endpoint2) => new Line(endpoint1, endpoint2);
        public static Line CreateUnbound(XYZ origin, XYZ direction) => new Line(origin, origin + direction.Normalize()) { bound = false };

        public XYZ Origin => start;
        public XYZ Direction => (end - start).Normalize();
        public override bool IsBound => bound;
        public override void MakeUnbound() => bound = false;

        public override Curve CreateOffset(double offsetDist, XYZ referenceVector)
            => CreateTransformed(Transform.CreateTranslation(Direction.CrossProduct(referenceVector).Normalize() * offsetDist));
        public override double Length => bound ? start.DistanceTo(end) : double.PositiveInfinity;

        /// <summary>An unbounded line is tessellated as a long segment through its origin.</summary>
        public override IList<XYZ> Tessellate() => bound ? new List<XYZ> { start, end } : new List<XYZ> { start - Direction * 1e6, start + Direction * 1e6 };

        public override Curve CreateTransformed(Transform transform) => new Line(transform.OfPoint(start), transform.OfPoint(end)) { bound = bound };

        /// <summary>The nearest point of the line; the parameter is the raw one (distance from the start).</summary>
        public override IntersectionResult Project(XYZ point)
        {
            double t = (point - start).DotProduct(Direction);
            if (bound)
                t = System.Math.Max(0, System.Math.Min(start.DistanceTo(end), t));
            XYZ q = start + Direction * t;
            return new IntersectionResult { XYZPoint = q, Parameter = t, Distance = q.DistanceTo(point) };
        }

        public override XYZ GetEndPoint(int index) => index == 0 ? start : end;

        public override XYZ Evaluate(double parameter, bool normalized)
        {
            XYZ direction = end - start;
            return start + (normalized ? direction * parameter : direction.Normalize() * parameter);
        }
    }
}
