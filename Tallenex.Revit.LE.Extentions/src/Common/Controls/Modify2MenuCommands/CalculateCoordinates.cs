using System.Collections.Generic;
using System.Globalization;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tallenex.MELVOTOR.Revit.UnitUtilities;

namespace Tallenex.Revit.LE.Extentions.Common.Controls.Modify2MenuCommands
{
    /// <summary>
    /// An element's coordinates as text: its location point, or the start, middle or end of its
    /// location curve, in the project's or the shared coordinates.
    /// </summary>
    public class CalculateCoordinates
    {
        public enum CurveCalculationtype
        {
            SharedStartPoint,
            SharedMiddlePoint,
            SharedEndPoint,
            ProjectStartPoint,
            ProjectMiddlePoint,
            ProjectEndPoint
        }

        private readonly ExternalCommandData _commandData;
        private readonly bool _displayUnits;

        /// <summary>
        /// With displayUnits the coordinates are in the document's length unit, else in feet.
        /// </summary>
        public CalculateCoordinates(ExternalCommandData commandData, bool displayUnits)
        {
            _commandData = commandData;
            _displayUnits = displayUnits;
        }

        /// <summary>
        /// "X; Y; Z" of the point, or an empty text when the element has no location.
        /// </summary>
        public string CalculateCoordinatess(Element element, CurveCalculationtype pointType)
        {
            XYZ point = GetPoint(element, pointType);
            if (point == null)
                return "";
            bool shared = pointType == CurveCalculationtype.SharedStartPoint || pointType == CurveCalculationtype.SharedMiddlePoint || pointType == CurveCalculationtype.SharedEndPoint;
            if (shared)
                point = element.Document.ActiveProjectLocation.GetTotalTransform().Inverse.OfPoint(point);
            List<string> values = new List<string>();
            foreach (double value in new[] { point.X, point.Y, point.Z })
            {
                double converted = _displayUnits ? MyUnit.CovertFromAPI(element.Document, UnitType.UT_Length, value) : value;
                values.Add(System.Math.Round(converted, 3).ToString(CultureInfo.InvariantCulture));
            }
            return string.Join("; ", values);
        }

        private static XYZ GetPoint(Element element, CurveCalculationtype pointType)
        {
            LocationCurve locationCurve = element.Location as LocationCurve;
            if (locationCurve == null)
                return (element.Location as LocationPoint)?.Point;
            Curve curve = locationCurve.Curve;
            switch (pointType)
            {
                case CurveCalculationtype.SharedStartPoint:
                case CurveCalculationtype.ProjectStartPoint:
                    return curve.GetEndPoint(0);
                case CurveCalculationtype.SharedEndPoint:
                case CurveCalculationtype.ProjectEndPoint:
                    return curve.GetEndPoint(1);
                default:
                    return curve.Evaluate(0.5, true);
            }
        }
    }
}
