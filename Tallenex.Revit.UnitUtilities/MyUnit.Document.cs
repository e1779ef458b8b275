using System;
using System.Globalization;
using Autodesk.Revit.DB;

namespace Tallenex.MELVOTOR.Revit.UnitUtilities
{
    public static partial class MyUnit
    {
        /// <summary>
        /// From the unit the document shows values of the unit type in.
        /// </summary>
        public static double CovertToAPI(double value, Document document, UnitType unitType)
        {
            return CovertToAPI(value, document.GetUnits().GetFormatOptions(unitType).DisplayUnits);
        }

        /// <summary>
        /// Whether the text is a number, a fraction ("3/4") or a whole number and a fraction
        /// ("1 1/2"), as typed into a box of a length.
        /// </summary>
        public static bool CheckStringForFractions(string text)
        {
            return System.Text.RegularExpressions.Regex.IsMatch((text ?? "").Trim().TrimEnd('"'), @"^(-?\d+([.,]\d+)?|(-?\d+\s+)?\d+/[1-9]\d*)$");
        }

        /// <summary>
        /// The value as the document shows values of the unit type: fractional inches (to the
        /// nearest 1/2^decimals) when it shows them so, else the number, rounded to the decimals
        /// when round is set.
        /// </summary>
        public static string CovertFromAPI_Fractional(Document document, UnitType unitType, double value, bool round, int decimals)
        {
            DisplayUnitType displayUnits = document.GetUnits().GetFormatOptions(unitType).DisplayUnits;
            double converted = CovertFromAPI(displayUnits, value);
            if (displayUnits != DisplayUnitType.DUT_FRACTIONAL_INCHES)
                return (round ? Math.Round(converted, decimals) : converted).ToString(CultureInfo.InvariantCulture);
            int denominator = 1 << decimals;
            int sixteenths = (int)Math.Round(converted * denominator);
            int whole = sixteenths / denominator, rest = sixteenths % denominator;
            while (rest != 0 && rest % 2 == 0)
            {
                rest /= 2;
                denominator /= 2;
            }
            return (rest == 0 ? whole.ToString(CultureInfo.InvariantCulture) : (whole > 0 ? whole + " " : "") + rest + "/" + denominator) + "\"";
        }
    }
}
