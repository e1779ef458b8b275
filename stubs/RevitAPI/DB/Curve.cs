// Stand-in for the CAD host's API type Curve.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>A bounded curve from end point 0 to end point 1.</summary>
    public abstract class Curve : GeometryObject
    {
        public double ApproximateLength => Length;

        /// <summary>A reference to the curve when it is an element's geometry; null for curves made
        /// here.</summary>
        public Reference Reference { get; internal set; }

        /// <summary>The curve moved sideways by the distance, towards its direction x the reference
        /// vector (lines and arcs only).</summary>
        public virtual Curve CreateOffset(double offsetDist, XYZ referenceVector) => throw new Exceptions.InvalidOperationException("Only lines and arcs can be offset here.");

        /// <summary>Lines only lose their ends here.</summary>
        public virtual void MakeUnbound() => throw new Exceptions.InvalidOperationException("Only lines can be made unbound here.");

        public abstract XYZ GetEndPoint(int index);

        /// <summary>The point at the parameter; normalized, 0 is the start and 1 the end.</summary>
        public abstract XYZ Evaluate(double parameter, bool normalized);

        /// <summary>Whether the curve has ends (a line may be unbounded).</summary>
        public virtual bool IsBound => true;

        /// <summary>Whether the curve is periodic (arcs and ellipses).</summary>
        public virtual bool IsCyclic => false;

        /// <summary>Older API: an end point.</summary>
        public XYZ get_EndPoint(int index) => GetEndPoint(index);

        /// <summary>Points along the curve from its start to its end.</summary>
        public virtual IList<XYZ> Tessellate() => Enumerable.Range(0, 17).Select(i => Evaluate(i / 16.0, true)).ToList();

        public virtual double Length
        {
            get
            {
                IList<XYZ> p = Tessellate();
                return Enumerable.Range(1, p.Count - 1).Sum(i => p[i - 1].DistanceTo(p[i]));
            }
        }

        public Curve Clone() => (Curve)MemberwiseClone();

        /// <summary>The curve moved by the transform (other curves than lines and arcs as the
        /// polyline through their points).</summary>
        /// <summary>Older API name of CreateTransformed.</summary>
        public Curve get_Transformed(Transform transform) => CreateTransformed(transform);

        public virtual Curve CreateTransformed(Transform transform) => new HermiteSpline(Tessellate().Select(transform.OfPoint).ToList(), false);

        /// <summary>The point of the curve nearest the point (measured on the polyline through the
        /// curve's points for curves other than lines and arcs).</summary>
        public virtual IntersectionResult Project(XYZ point)
        {
            IList<XYZ> p = Tessellate();
            IntersectionResult best = null;
            for (int i = 1; i < p.Count; i++)
            {
                XYZ d = p[i] - p[i - 1];
                double t = d.IsZeroLength() ? 0 : Math.Max(0, Math.Min(1, (point - p[i - 1]).DotProduct(d) / d.DotProduct(d)));
                XYZ q = p[i - 1] + d * t;
                if (best == null || q.DistanceTo(point) < best.Distance)
                    best = new IntersectionResult { XYZPoint = q, Distance = q.DistanceTo(point), Parameter = (i - 1 + t) / (p.Count - 1) };
            }
            return best;
        }

        public double Distance(XYZ point) => Project(point).Distance;

        public SetComparisonResult Intersect(Curve curve) => Intersect(curve, out IntersectionResultArray results);

        /// <summary>Where the curves meet (on the polylines through their points): Overlap with the
        /// points, Disjoint when they do not meet.</summary>
        public SetComparisonResult Intersect(Curve curve, out IntersectionResultArray results)
        {
            results = new IntersectionResultArray();
            IList<XYZ> a = Tessellate(), b = curve.Tessellate();
            for (int i = 1; i < a.Count; i++)
                for (int j = 1; j < b.Count; j++)
                {
                    XYZ q = SegmentsMeet(a[i - 1], a[i], b[j - 1], b[j]);
                    if (q != null && !results.items.Any(r => r.XYZPoint.IsAlmostEqualTo(q)))
                        results.items.Add(new IntersectionResult { XYZPoint = q, Parameter = Project(q).Parameter });
                }
            return results.Size > 0 ? SetComparisonResult.Overlap : SetComparisonResult.Disjoint;
        }

        /// <summary>The point where the segments meet, null when they do not (closest points of the
        /// two segments, within 1e-9).</summary>
        private static XYZ SegmentsMeet(XYZ p0, XYZ p1, XYZ q0, XYZ q1)
        {
            XYZ d1 = p1 - p0, d2 = q1 - q0, r = p0 - q0;
            double a = d1.DotProduct(d1), e = d2.DotProduct(d2), f = d2.DotProduct(r), c = d1.DotProduct(r), b = d1.DotProduct(d2);
            double denom = a * e - b * b;
            double s = denom > 1e-12 ? Math.Max(0, Math.Min(1, (b * f - c * e) / denom)) : 0;
            double t = e > 1e-12 ? (b * s + f) / e : 0;
            if (t < 0) { t = 0; s = a > 1e-12 ? Math.Max(0, Math.Min(1, -c / a)) : 0; }
            else if (t > 1) { t = 1; s = a > 1e-12 ? Math.Max(0, Math.Min(1, (b - c) / a)) : 0; }
            XYZ pp = p0 + d1 * s, qq = q0 + d2 * t;
            return pp.DistanceTo(qq) < 1e-9 ? pp : null;
        }
    }
}
