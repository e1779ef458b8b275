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
