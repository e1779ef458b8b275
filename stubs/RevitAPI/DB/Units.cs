// Stand-in for the CAD host's API type Units.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    /// <summary>A document's display units: lengths in millimetres, areas and volumes in metres,
    /// other specs as plain numbers, unless set otherwise.</summary>
    public class Units
    {
        private readonly Dictionary<ForgeTypeId, FormatOptions> options = new Dictionary<ForgeTypeId, FormatOptions>
        {
            { SpecTypeId.Length, new FormatOptions(UnitTypeId.Millimeters, 1) },
            { SpecTypeId.Area, new FormatOptions(UnitTypeId.SquareMeters) },
            { SpecTypeId.Volume, new FormatOptions(UnitTypeId.CubicMeters) },
        };

        public FormatOptions GetFormatOptions(ForgeTypeId specTypeId) =>
            options.TryGetValue(specTypeId, out FormatOptions formatOptions) ? formatOptions : new FormatOptions(UnitTypeId.General);

        /// <summary>Older API: by unit type (lengths and pipe and duct sizes, areas, volumes, else plain numbers).</summary>
        public FormatOptions GetFormatOptions(UnitType unitType) => GetFormatOptions(unitType == UnitType.UT_Length || unitType == UnitType.UT_PipeSize || unitType == UnitType.UT_HVAC_DuctSize ? SpecTypeId.Length
            : unitType == UnitType.UT_Area ? SpecTypeId.Area : unitType == UnitType.UT_Volume ? SpecTypeId.Volume : SpecTypeId.Number);

        /// <summary>Older API: the format of a unit type.</summary>
        public FormatOptions get_FormatOptions(UnitType unitType) => GetFormatOptions(unitType);

        public void SetFormatOptions(ForgeTypeId specTypeId, FormatOptions formatOptions) => options[specTypeId] = formatOptions;
    }
}
