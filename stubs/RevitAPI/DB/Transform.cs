// Stand-in for the CAD host's API type Transform.
using System;

namespace Autodesk.Revit.DB
{
    /// <summary>A placement: a point maps to Origin + x BasisX + y BasisY + z BasisZ.</summary>
    public class Transform
    {
        private Transform() { }

        public static Transform Identity => new Transform();

        public XYZ Origin { get; set; } = XYZ.Zero;
        public XYZ BasisX { get; set; } = XYZ.BasisX;
        public XYZ BasisY { get; set; } = XYZ.BasisY;
        public XYZ BasisZ { get; set; } = XYZ.BasisZ;

        public bool IsIdentity => Origin.IsAlmostEqualTo(XYZ.Zero) && BasisX.IsAlmostEqualTo(XYZ.BasisX) && BasisY.IsAlmostEqualTo(XYZ.BasisY) && BasisZ.IsAlmostEqualTo(XYZ.BasisZ);

        public static Transform CreateTranslation(XYZ vector) => new Transform { Origin = vector };

        /// <summary>Older API: the rotation about the axis through the origin.</summary>
        public static Transform get_Rotation(XYZ origin, XYZ axis, double angle) => CreateRotationAtPoint(axis, angle, origin);

        /// <summary>A rotation by the angle (radians, counter-clockwise) about the axis through the point.</summary>
        public static Transform CreateRotationAtPoint(XYZ axis, double angle, XYZ origin)
        {
            XYZ k = axis.Normalize();
            XYZ Rotate(XYZ v) => v * Math.Cos(angle) + k.CrossProduct(v) * Math.Sin(angle) + k * (k.DotProduct(v) * (1 - Math.Cos(angle)));
            Transform t = new Transform { BasisX = Rotate(XYZ.BasisX), BasisY = Rotate(XYZ.BasisY), BasisZ = Rotate(XYZ.BasisZ) };
            t.Origin = origin - t.OfVector(origin);
            return t;
        }

        public static Transform CreateRotation(XYZ axis, double angle) => CreateRotationAtPoint(axis, angle, XYZ.Zero);

        public XYZ get_Basis(int index) => index == 0 ? BasisX : index == 1 ? BasisY : BasisZ;

        public XYZ OfVector(XYZ v) => BasisX * v.X + BasisY * v.Y + BasisZ * v.Z;
        public XYZ OfPoint(XYZ p) => Origin + OfVector(p);

        /// <summary>This transform applied after the other one.</summary>
        public Transform Multiply(Transform right) => new Transform { Origin = OfPoint(right.Origin), BasisX = OfVector(right.BasisX), BasisY = OfVector(right.BasisY), BasisZ = OfVector(right.BasisZ) };

        public static Transform operator *(Transform left, Transform right) => left.Multiply(right);

        /// <summary>The transform undoing this one (the 3x3 inverse by cofactors).</summary>
        public Transform Inverse
        {
            get
            {
                XYZ r0 = BasisY.CrossProduct(BasisZ), r1 = BasisZ.CrossProduct(BasisX), r2 = BasisX.CrossProduct(BasisY);
                double det = BasisX.DotProduct(r0);
                Transform t = new Transform
                {
                    BasisX = new XYZ(r0.X, r1.X, r2.X) / det,
                    BasisY = new XYZ(r0.Y, r1.Y, r2.Y) / det,
                    BasisZ = new XYZ(r0.Z, r1.Z, r2.Z) / det,
                };
                t.Origin = t.OfVector(Origin).Negate();
                return t;
            }
        }
    }
}
