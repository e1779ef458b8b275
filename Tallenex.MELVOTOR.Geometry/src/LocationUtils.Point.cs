using Autodesk.Revit.DB;

namespace Tallenex.MELVOTOR.Geometry
{
    public static partial class LocationUtils
    {
        /// <summary>
        /// Returns null for a null element or a location that is not a point.
        /// </summary>
        public static XYZ GetLocationPointPoint(Element element)
        {
            return (element?.Location as LocationPoint)?.Point;
        }
    }
}
