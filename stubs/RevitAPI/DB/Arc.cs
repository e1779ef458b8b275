// Stand-in for the CAD host's API type Arc.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>A circular arc about Center in the plane of XDirection and YDirection, from the
    /// start angle to the end angle (radians, counter-clockwise about Normal); the raw parameter is
    /// the angle.</summary>
    public class Arc : Curve
    {
        private readonly double startAngle;
        private readonly double endAngle;

        private Arc(XYZ center, double radius, double startAngle, double endAngle, XYZ xAxis, XYZ yAxis)
        {
            Center = center;
            Radius = radius;
            this.startAngle = startAngle;
            this.endAngle = endAngle;
            XDirection = xAxis.Normalize();
            YDirection = yAxis.Normalize();
            Normal = XDirection.CrossProduct(YDirection);
        }

        public XYZ Center { get; }
        public double Radius { get; }
        public XYZ XDirection { get; }
        public XYZ YDirection { get; }
        public XYZ Normal { get; }

        public static Arc Create(XYZ center, double radius, double startAngle, double endAngle, XYZ xAxis, XYZ yAxis)
            => new Arc(center, radius, startAngle, endAngle, xAxis, yAxis);

        public static Arc Create(Plane plane, double radius, double startAngle, double endAngle)
            => new Arc(plane.Origin, radius, startAngle, endAngle, plane.XVec, plane.YVec);

        /// <summary>The arc from end0 through pointOnArc to end1.</summary>
        public static Arc Create(XYZ end0, XYZ end1, XYZ pointOnArc)
        {
            XYZ a = end0 - pointOnArc, b = end1 - pointOnArc, n = a.CrossProduct(b);
            XYZ center = pointOnArc + (b * a.DotProduct(a) - a * b.DotProduct(b)).CrossProduct(n) / (2 * n.DotProduct(n));
            XYZ x = (end0 - center).Normalize();
            Arc arc = new Arc(center, end0.DistanceTo(center), 0, 0, x, n.Normalize().CrossProduct(x));
            if (arc.AngleOf(pointOnArc) > arc.AngleOf(end1))
                arc = new Arc(center, arc.Radius, 0, 0, x, n.Normalize().Negate().CrossProduct(x));
            return new Arc(center, arc.Radius, 0, arc.AngleOf(end1), x, arc.YDirection);
        }

        private double AngleOf(XYZ p)
        {
            XYZ v = p - Center;
            double angle = Math.Atan2(v.DotProduct(YDirection), v.DotProduct(XDirection));
            return angle < 0 ? angle + 2 * Math.PI : angle;
        }

        private XYZ PointAt(double angle) => Center + (XDirection * Math.Cos(angle) + YDirection * Math.Sin(angle)) * Radius;

        public override bool IsCyclic => true;
        public override double Length => Radius * System.Math.Abs(endAngle - startAngle);

        /// <summary>The arc on a wider (or narrower) circle, by the distance towards its direction x
        /// the reference vector.</summary>
        public override Curve CreateOffset(double offsetDist, XYZ referenceVector)
        {
            XYZ radial = (GetEndPoint(0) - Center).Normalize();
            double side = System.Math.Sign(Normal.CrossProduct(radial).CrossProduct(referenceVector).DotProduct(radial));
            return new Arc(Center, Radius + side * offsetDist, startAngle, endAngle, XDirection, YDirection);
        }
        /// <summary>
        /// Tessellation here always gives 33 points, evenly spaced by angle, whatever the radius or
        /// span; the host picks the number of points from its own tolerance.
        /// </summary>
        public override IList<XYZ> Tessellate() => Enumerable.Range(0, 33).Select(i => PointAt(startAngle + (endAngle - startAngle) * i / 32)).ToList();
        public override Curve CreateTransformed(Transform transform) => new Arc(transform.OfPoint(Center), Radius, startAngle, endAngle, transform.OfVector(XDirection), transform.OfVector(YDirection));

        /// <summary>The nearest point of the arc; the parameter is the angle.</summary>
        public override IntersectionResult Project(XYZ point)
        {
            double angle = AngleOf(point);
            if (angle < startAngle || angle > endAngle)
                angle = PointAt(startAngle).DistanceTo(point) <= PointAt(endAngle).DistanceTo(point) ? startAngle : endAngle;
            XYZ q = PointAt(angle);
            return new IntersectionResult { XYZPoint = q, Parameter = angle, Distance = q.DistanceTo(point) };
        }

        public override XYZ GetEndPoint(int index) => PointAt(index == 0 ? startAngle : endAngle);

        public override XYZ Evaluate(double parameter, bool normalized)
            => PointAt(normalized ? startAngle + (endAngle - startAngle) * parameter : parameter);
    }
}
