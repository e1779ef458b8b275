using System;

using Autodesk.Revit.DB;

namespace Tallenex.MELVOTOR.Geometry
{
    public static class VectorUtils
    {
        /// <summary>
        /// The unit direction from a line's or arc's start to its end (an arc's chord); null for
        /// other curves.
        /// </summary>
        public static XYZ GetVectorOfCurve(this Curve curve)
        {
            if (curve is Line || curve is Arc)
            {
                return GetVector(curve.GetEndPoint(0), curve.GetEndPoint(1));
            }
            return null;
        }

        /// <summary>
        /// The curve's direction turned, where needed, to point up; when level, towards +X (or
        /// towards +Y when running along Y).
        /// </summary>
        public static XYZ GetVectorOfCurveByToPositiveDirection(Curve curve)
        {
            XYZ vector = GetVectorOfCurve(curve);
            if (vector == null)
            {
                return null;
            }
            bool turn = Math.Abs(vector.Z) >= CurveUtils.Tolerance ? vector.Z < 0
                      : Math.Abs(vector.X) < CurveUtils.Tolerance ? vector.Y < 0 : vector.X < 0;
            return turn ? vector.Negate() : vector;
        }

        public static XYZ GetVector(XYZ from, XYZ to)
        {
            return (to - from).Normalize();
        }

        public static XYZ GetCrossProduct(XYZ vector0, XYZ vector1)
        {
            return vector0.CrossProduct(vector1);
        }

        /// <summary>
        /// The unit vector in the plane nearest to the vector (zero for a vector along the normal).
        /// </summary>
        public static XYZ GetVectorOnPlane(XYZ vector, Plane plane)
        {
            return ProjectionUtils.VectorProjectionOnPlane(vector, plane.Normal).Normalize();
        }

        public static bool IsHorizontal(XYZ vector)
        {
            return Math.Abs(vector.Normalize().Z) < CurveUtils.Tolerance;
        }

        /// <summary>
        /// Whether the vector points to the side (less than a right angle away).
        /// </summary>
        public static bool IsVectorPointingToSide(this XYZ vector, XYZ side)
        {
            return vector.DotProduct(side) > 0;
        }

        public static bool IsVectorsEqual(this XYZ vector1, XYZ vector2, double tolerance = CurveUtils.Tolerance)
        {
            return vector1.IsAlmostEqualTo(vector2, tolerance);
        }

        /// <summary>
        /// Equal, or opposite.
        /// </summary>
        public static bool IsVectorsEqualAnySide(this XYZ vector1, XYZ vector2)
        {
            return IsVectorsEqual(vector1, vector2) || IsVectorsEqual(vector1, vector2.Negate());
        }

        public static XYZ GetFacingOrientation(Element element)
        {
            return (element as FamilyInstance)?.FacingOrientation;
        }

        /// <summary>
        /// Facing x hand: the instance's third axis.
        /// </summary>
        public static XYZ GetFamilyInstanceCrossProduct(FamilyInstance familyInstance)
        {
            return familyInstance.FacingOrientation.CrossProduct(familyInstance.HandOrientation);
        }

        public static XYZ GetWallNormal(Wall wall)
        {
            return wall.Orientation;
        }

        /// <summary>
        /// The unit vector square to the line, in its vertical plane, pointing up.
        /// </summary>
        public static XYZ GetPerpendicularVectorToCurveUp(Curve curve)
        {
            XYZ direction = GetVectorOfCurve(curve);
            XYZ up = direction.CrossProduct(XYZ.BasisZ.CrossProduct(direction)).Normalize();
            return up.Z < 0 ? up.Negate() : up;
        }

        /// <summary>
        /// The axes of a framing element's section: x across it, level, and y square to x and the
        /// axis (upwards for a level axis). Both stay null for a vertical axis.
        /// </summary>
        public static void GetVectorsOfElementCrossSection(Element element, ref XYZ vectorX, ref XYZ vectorY)
        {
            XYZ axis = LocationUtils.GetVectorOfElementLocationLine(element);
            if (axis == null || CurveUtils.IsCurveVertical(Line.CreateBound(XYZ.Zero, axis)))
            {
                return;
            }
            vectorX = axis.CrossProduct(XYZ.BasisZ).Normalize();
            vectorY = vectorX.CrossProduct(axis).Normalize();
        }
    }
}
