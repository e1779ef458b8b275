/*
 * Writes an element's direction as an angle into a named parameter. The direction is a family
 * instance's facing or, for a located curve, the unit vector from its start to its end. The angle
 * is rounded to two decimals and kept in 0 to 360. The call returns false when the parameter is
 * missing or read-only, when no direction is found, or when the storage type is not double, string
 * or integer.
 */
using System.Globalization;
using Autodesk.Revit.DB;

namespace Tallenex.Revit.LE.Extentions.Utilities
{
    /// <summary>
    /// Writes an element's orientation (the direction it faces, in degrees from the X axis) into
    /// one of its parameters.
    /// </summary>
    public static class OrientationServices
    {
        public static bool SaveElementOrientation(Element element, string parameterName)
        {
            Parameter parameter = element.LookupParameter(parameterName);
            XYZ direction = GetDirection(element);
            if (parameter == null || parameter.IsReadOnly || direction == null)
                return false;
            // Atan2 gives -180 to 180. Direction (0, -1) gives -90, which the next step turns into
            // 270.
            double degrees = System.Math.Round(System.Math.Atan2(direction.Y, direction.X) * 180 / System.Math.PI, 2);
            if (degrees < 0)
                degrees += 360;
            switch (parameter.StorageType)
            {
                case StorageType.Double:
                    // Double parameters get radians, converted from the rounded degrees.
                    return parameter.Set(degrees * System.Math.PI / 180);
                case StorageType.String:
                    return parameter.Set(degrees.ToString(CultureInfo.InvariantCulture));
                case StorageType.Integer:
                    return parameter.Set((int)System.Math.Round(degrees));
            }
            return false;
        }

        private static XYZ GetDirection(Element element)
        {
            FamilyInstance instance = element as FamilyInstance;
            if (instance != null)
                return instance.FacingOrientation;
            LocationCurve curve = element.Location as LocationCurve;
            if (curve != null)
                return (curve.Curve.GetEndPoint(1) - curve.Curve.GetEndPoint(0)).Normalize();
            return null;
        }
    }
}
