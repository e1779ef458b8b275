// Stand-in for the CAD host's API type XYZ.
using System;
using System.Globalization;

namespace Autodesk.Revit.DB
{
    /// <summary>A point or vector in 3D.</summary>
    public class XYZ
    {
        public static XYZ Zero { get; } = new XYZ(0, 0, 0);
        public static XYZ BasisX { get; } = new XYZ(1, 0, 0);
        public static XYZ BasisY { get; } = new XYZ(0, 1, 0);
        public static XYZ BasisZ { get; } = new XYZ(0, 0, 1);

        public XYZ() : this(0, 0, 0) { }

        public XYZ(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public XYZ Add(XYZ v) => new XYZ(X + v.X, Y + v.Y, Z + v.Z);
        public XYZ Subtract(XYZ v) => new XYZ(X - v.X, Y - v.Y, Z - v.Z);
        public XYZ Multiply(double s) => new XYZ(X * s, Y * s, Z * s);
        public XYZ Divide(double s) => new XYZ(X / s, Y / s, Z / s);
        public XYZ Negate() => new XYZ(-X, -Y, -Z);
        public double DotProduct(XYZ v) => X * v.X + Y * v.Y + Z * v.Z;
        public XYZ CrossProduct(XYZ v) => new XYZ(Y * v.Z - Z * v.Y, Z * v.X - X * v.Z, X * v.Y - Y * v.X);
        public double GetLength() => Math.Sqrt(DotProduct(this));
        public double DistanceTo(XYZ p) => Subtract(p).GetLength();
        public bool IsZeroLength() => GetLength() == 0;

        /// <summary>The unit vector of this direction; a zero vector stays zero.</summary>
        public XYZ Normalize()
        {
            double length = GetLength();
            return length == 0 ? Zero : Divide(length);
        }

        /// <summary>The angle to the vector, from 0 to pi.</summary>
        public double AngleTo(XYZ v) => Math.Atan2(CrossProduct(v).GetLength(), DotProduct(v));

        /// <summary>The angle from this vector to the other one, counter-clockwise about the normal,
        /// from 0 to 2 pi (both taken in the plane normal to it).</summary>
        public double AngleOnPlaneTo(XYZ right, XYZ normal)
        {
            XYZ n = normal.Normalize();
            double angle = Math.Atan2(n.DotProduct(CrossProduct(right)), DotProduct(right) - DotProduct(n) * right.DotProduct(n));
            return angle < 0 ? angle + 2 * Math.PI : angle;
        }

        public bool IsAlmostEqualTo(XYZ p) => IsAlmostEqualTo(p, 1.0e-9);
        public bool IsAlmostEqualTo(XYZ p, double tolerance) => Math.Abs(X - p.X) <= tolerance && Math.Abs(Y - p.Y) <= tolerance && Math.Abs(Z - p.Z) <= tolerance;

        public static XYZ operator +(XYZ a, XYZ b) => a.Add(b);
        public static XYZ operator -(XYZ a, XYZ b) => a.Subtract(b);
        public static XYZ operator -(XYZ a) => a.Negate();
        public static XYZ operator *(XYZ a, double s) => a.Multiply(s);
        public static XYZ operator *(double s, XYZ a) => a.Multiply(s);
        public static XYZ operator /(XYZ a, double s) => a.Divide(s);

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0}, {1}, {2})", X, Y, Z);
    }
}
