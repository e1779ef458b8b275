using Autodesk.Revit.DB;

namespace Tallenex.MELVOTOR.Geometry
{
    public static partial class LocationUtils
    {
        /// <summary>
        /// Null for a null element or a location that is not a curve.
        /// </summary>
        public static LocationCurve GetLocationCurve(this Element element)
        {
            return element?.Location as LocationCurve;
        }

        public static Line GetLocationCurveLine(Element element)
        {
            return GetLocationCurveCurve(element) as Line;
        }

        /// <summary>
        /// A copy, which the caller may change without moving the element.
        /// </summary>
        public static Curve GetLocationCurveCurveAsCopy(this Element element)
        {
            return GetLocationCurveCurve(element)?.Clone();
        }

        public static Line GetLocationCurveLineAsCopy(Element element)
        {
            return GetLocationCurveCurveAsCopy(element) as Line;
        }

        /// <summary>
        /// The direction of the location line or arc (its chord); null without one.
        /// </summary>
        public static XYZ GetVectorOfElementLocationLine(Element element)
        {
            return GetLocationCurveCurve(element)?.GetVectorOfCurve();
        }

        public static XYZ GetVectorOfElementLocationCurve(this Element element)
        {
            return GetVectorOfElementLocationLine(element);
        }
    }
}
