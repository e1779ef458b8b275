// Stand-in for the CAD host's API type UnitUtils.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    /// <summary>Converts between the internal units (feet, square and cubic feet, kg ft/s² for forces) and others.</summary>
    public static class UnitUtils
    {
        /// <summary>How many of the unit make one internal unit; a unit not listed counts as 1.</summary>
        private static readonly Dictionary<ForgeTypeId, double> perInternalUnit = new Dictionary<ForgeTypeId, double>
        {
            { UnitTypeId.Meters, 0.3048 },
            { UnitTypeId.Millimeters, 304.8 },
            { UnitTypeId.SquareMeters, 0.3048 * 0.3048 },
            { UnitTypeId.SquareMillimeters, 304.8 * 304.8 },
            { UnitTypeId.CubicMeters, 0.3048 * 0.3048 * 0.3048 },
            { UnitTypeId.CubicMillimeters, 304.8 * 304.8 * 304.8 },
            { UnitTypeId.Kilonewtons, 0.3048 / 1000 },
        };

        /// <summary>Whether values of the spec are measured in units: lengths, areas and volumes here.</summary>
        public static bool IsMeasurableSpec(ForgeTypeId specTypeId) => specTypeId == SpecTypeId.Length || specTypeId == SpecTypeId.Area || specTypeId == SpecTypeId.Volume;

        public static double ConvertFromInternalUnits(double value, ForgeTypeId unitTypeId) => value * Factor(unitTypeId);
        public static double ConvertToInternalUnits(double value, ForgeTypeId unitTypeId) => value / Factor(unitTypeId);

        /// <summary>Older API, by display unit; Celsius is offset from the internal kelvin.</summary>
        public static double ConvertFromInternalUnits(double value, DisplayUnitType displayUnit) => displayUnit == DisplayUnitType.DUT_CELSIUS ? value - 273.15 : value * Factor(displayUnit);
        public static double ConvertToInternalUnits(double value, DisplayUnitType displayUnit) => displayUnit == DisplayUnitType.DUT_CELSIUS ? value + 273.15 : value / Factor(displayUnit);

        private static double Factor(DisplayUnitType displayUnit) =>
            displayUnit == DisplayUnitType.DUT_METERS ? 0.3048 : displayUnit == DisplayUnitType.DUT_CENTIMETERS ? 30.48
            : displayUnit == DisplayUnitType.DUT_MILLIMETERS ? 304.8 : displayUnit == DisplayUnitType.DUT_DECIMAL_INCHES || displayUnit == DisplayUnitType.DUT_FRACTIONAL_INCHES ? 12
            : displayUnit == DisplayUnitType.DUT_SQUARE_METERS || displayUnit == DisplayUnitType.DUT_WATTS ? 0.09290304 : displayUnit == DisplayUnitType.DUT_METERS_PER_SECOND ? 0.3048
            : displayUnit == DisplayUnitType.DUT_CUBIC_METERS ? 0.028316846592 : displayUnit == DisplayUnitType.DUT_PASCALS ? 1 / 0.3048 : displayUnit == DisplayUnitType.DUT_LITERS_PER_SECOND ? 28.316846592
            : displayUnit == DisplayUnitType.DUT_KILOGRAMS_PER_CUBIC_METER ? 35.31466672 : displayUnit == DisplayUnitType.DUT_DEGREES_AND_MINUTES ? 180 / System.Math.PI : 1;

        private static double Factor(ForgeTypeId unitTypeId) => perInternalUnit.TryGetValue(unitTypeId, out double factor) ? factor : 1;
    }
}
