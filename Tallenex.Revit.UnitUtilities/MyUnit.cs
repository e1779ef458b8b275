using System;

using Autodesk.Revit.DB;

namespace Tallenex.MELVOTOR.Revit.UnitUtilities
{
    /// <summary>
    /// Converts the host's internal values (feet) into the document's display units or a given
    /// unit.
    /// </summary>
    public static partial class MyUnit
    {
        /// <summary>
        /// The value in the unit the document shows the spec in.
        /// </summary>
        public static double CovertFromAPI(Document doc, ForgeTypeId spec, double value)
        {
            return UnitUtils.ConvertFromInternalUnits(value, doc.GetUnits().GetFormatOptions(spec).GetUnitTypeId());
        }

        public static double CovertFromAPI(ForgeTypeId unit, double value)
        {
            return UnitUtils.ConvertFromInternalUnits(value, unit);
        }

        /// <summary>
        /// The value in the unit, rounded to the accuracy the document shows lengths with: with
        /// lengths shown to 1 mm, 10 ft in meters gives 3.048.
        /// </summary>
        public static double ConvertFromApiWithRounding(this double value, ForgeTypeId unit, Document doc)
        {
            FormatOptions lengths = doc.GetUnits().GetFormatOptions(SpecTypeId.Length);
            double accuracy = UnitUtils.ConvertFromInternalUnits(UnitUtils.ConvertToInternalUnits(lengths.Accuracy, lengths.GetUnitTypeId()), unit);
            int digits = accuracy > 0 ? Math.Max(0, (int)Math.Ceiling(-Math.Log10(accuracy) - 1e-9)) : 15;
            return Math.Round(UnitUtils.ConvertFromInternalUnits(value, unit), Math.Min(digits, 15));
        }

        /// <summary>
        /// The value as the document shows values of the spec.
        /// </summary>
        public static string ConvertFromApiToVisibleStringValue(this double value, Document doc, ForgeTypeId spec)
        {
            return UnitFormatUtils.Format(doc.GetUnits(), spec, value, false);
        }

        /// <summary>
        /// The value in the unit the parameter is shown in.
        /// </summary>
        public static double ConvertFromInternalUnitsParameter(this double value, Parameter parameter)
        {
            return UnitUtils.ConvertFromInternalUnits(value, parameter.GetUnitTypeId());
        }

        /// <summary>
        /// A force given in kilonewtons, in the host's internal units.
        /// </summary>
        public static double ConvertToInternalUnitsKilonewtons(double value)
        {
            return UnitUtils.ConvertToInternalUnits(value, UnitTypeId.Kilonewtons);
        }

        /// <summary>
        /// The symbol written after lengths in the unit ("mm", "m", "'"); empty for other units.
        /// </summary>
        public static string GetLenghtUnitsSymbol(ForgeTypeId unit)
        {
            return unit == UnitTypeId.Millimeters ? "mm" : unit == UnitTypeId.Meters ? "m" : unit == UnitTypeId.Feet ? "'" : "";
        }
    }
}
