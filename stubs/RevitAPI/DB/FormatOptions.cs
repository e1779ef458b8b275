// Stand-in for the CAD host's API type FormatOptions.
namespace Autodesk.Revit.DB
{
    /// <summary>The unit a spec is shown in, rounded to the accuracy (in that unit).</summary>
    public class FormatOptions
    {
        private readonly ForgeTypeId unitTypeId;

        public FormatOptions(ForgeTypeId unitTypeId) : this(unitTypeId, 0.01) { }

        public FormatOptions(ForgeTypeId unitTypeId, double accuracy)
        {
            this.unitTypeId = unitTypeId;
            Accuracy = accuracy;
        }

        public double Accuracy { get; set; }

        public ForgeTypeId GetUnitTypeId() => unitTypeId;

        /// <summary>Older API: the unit as a display unit type.</summary>
        public DisplayUnitType DisplayUnits =>
            unitTypeId == UnitTypeId.Millimeters ? DisplayUnitType.DUT_MILLIMETERS : unitTypeId == UnitTypeId.Meters ? DisplayUnitType.DUT_METERS
            : unitTypeId == UnitTypeId.Feet ? DisplayUnitType.DUT_DECIMAL_FEET : DisplayUnitType.DUT_GENERAL;

        /// <summary>Older API: the display unit.</summary>
        public DisplayUnitType Units => DisplayUnits;
    }
}
