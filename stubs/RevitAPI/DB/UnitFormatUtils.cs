// Stand-in for the CAD host's API type UnitFormatUtils.
using System;
using System.Globalization;

namespace Autodesk.Revit.DB
{
    public static class UnitFormatUtils
    {
        /// <summary>The internal value in the spec's display unit, rounded to its accuracy, without a
        /// unit symbol.</summary>
        public static string Format(Units units, ForgeTypeId specTypeId, double value, bool forEditing)
        {
            FormatOptions options = units.GetFormatOptions(specTypeId);
            double shown = UnitUtils.ConvertFromInternalUnits(value, options.GetUnitTypeId());
            if (options.Accuracy > 0)
                shown = Math.Round(shown / options.Accuracy) * options.Accuracy;
            return shown.ToString("0.##########", CultureInfo.InvariantCulture);
        }
    }
}
