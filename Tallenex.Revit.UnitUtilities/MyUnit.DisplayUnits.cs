using System;
using Autodesk.Revit.DB;

namespace Tallenex.MELVOTOR.Revit.UnitUtilities
{
    /// <summary>
    /// The display-unit conversions: between the host's internal units (feet, radians) and the
    /// units they are shown in, rounded as the document shows them where asked.
    /// </summary>
    public static partial class MyUnit
    {
        public static double CovertToAPI(double value, DisplayUnitType displayUnitType)
        {
            return UnitUtils.ConvertToInternalUnits(value, displayUnitType);
        }

        public static double CovertFromAPI(DisplayUnitType displayUnitType, double value)
        {
            return UnitUtils.ConvertFromInternalUnits(value, displayUnitType);
        }

        /// <summary>
        /// Whether the text is a length in feet and fractional inches, as 1' 6 1/2" or 3/4".
        /// </summary>
        public static bool IsFractionalValue(string text)
        {
            return text != null && FeetAndInches.IsMatch(text.Trim()) && (text.Contains("'") || text.Contains("\"") || text.Contains("/"));
        }

        /// <summary>
        /// The length in feet of a text in feet and fractional inches (as IsFractionalValue takes).
        /// </summary>
        public static double ConvertFractionalStringToApi(string text)
        {
            System.Text.RegularExpressions.Match m = FeetAndInches.Match(text.Trim());
            double feet = m.Groups["feet"].Success ? double.Parse(m.Groups["feet"].Value, System.Globalization.CultureInfo.InvariantCulture) : 0;
            double inches = m.Groups["inches"].Success ? double.Parse(m.Groups["inches"].Value, System.Globalization.CultureInfo.InvariantCulture) : 0;
            if (m.Groups["num"].Success)
                inches += double.Parse(m.Groups["num"].Value, System.Globalization.CultureInfo.InvariantCulture) / double.Parse(m.Groups["den"].Value, System.Globalization.CultureInfo.InvariantCulture);
            return feet + inches / 12;
        }

        private static readonly System.Text.RegularExpressions.Regex FeetAndInches = new System.Text.RegularExpressions.Regex(
            @"^(?:(?<feet>\d+(?:\.\d+)?)\s*'\s*-?\s*)?(?:(?<inches>\d+(?:\.\d+)?)(?:\s+|(?=""|$)))?(?:(?<num>\d+)/(?<den>[1-9]\d*))?\s*""?$");

        /// <summary>
        /// The value given in one display unit, in another.
        /// </summary>
        public static double CovertBetweenValues(double value, DisplayUnitType fromDisplayUnitType, DisplayUnitType toDisplayUnitType)
        {
            return CovertFromAPI(toDisplayUnitType, CovertToAPI(value, fromDisplayUnitType));
        }

        /// <summary>
        /// In the unit the document shows values of the unit type in.
        /// </summary>
        public static double CovertFromAPI(Document document, UnitType unitType, double value)
        {
            return CovertFromAPI(document.GetUnits().GetFormatOptions(unitType).DisplayUnits, value);
        }

        /// <summary>
        /// The step the document rounds values of the unit type to (in the display unit).
        /// </summary>
        public static double GetDispalyUnitRounding(DisplayUnitType displayUnitType, UnitType unitType, Document document)
        {
            return document.GetUnits().GetFormatOptions(unitType).Accuracy;
        }

        /// <summary>
        /// The number of decimals the document rounds values of the unit type to.
        /// </summary>
        public static int GetDispalyUnitRounding(UnitType unitType, Document document)
        {
            double accuracy = document.GetUnits().GetFormatOptions(unitType).Accuracy;
            return accuracy <= 0 || accuracy >= 1 ? 0 : (int)Math.Round(-Math.Log10(accuracy));
        }

        /// <summary>
        /// The value in the display unit, rounded to the document's step for the unit type; to the
        /// nearest step, or up to the next one when roundUp is set.
        /// </summary>
        public static double ConvertFromApiWithRounding(double value, DisplayUnitType displayUnitType, UnitType unitType, Document document, bool round = true, bool roundUp = false)
        {
            double converted = CovertFromAPI(displayUnitType, value);
            double step = GetDispalyUnitRounding(displayUnitType, unitType, document);
            if (!round || step <= 0)
                return converted;
            double steps = converted / step;
            return (roundUp ? Math.Ceiling(steps) : Math.Round(steps)) * step;
        }

        public static double RadiansToDegrees(double radians)
        {
            return radians * 180.0 / Math.PI;
        }
    }
}
