// Stand-in for the CAD host's API type UnitTypeId.
namespace Autodesk.Revit.DB
{
    /// <summary>The units values are shown in; internal values are in feet.</summary>
    public static class UnitTypeId
    {
        public static ForgeTypeId General { get; } = Unit("general");
        public static ForgeTypeId Feet { get; } = Unit("feet");
        public static ForgeTypeId Meters { get; } = Unit("meters");
        public static ForgeTypeId Millimeters { get; } = Unit("millimeters");
        public static ForgeTypeId SquareMeters { get; } = Unit("squareMeters");
        public static ForgeTypeId SquareMillimeters { get; } = Unit("squareMillimeters");
        public static ForgeTypeId CubicMeters { get; } = Unit("cubicMeters");
        public static ForgeTypeId CubicMillimeters { get; } = Unit("cubicMillimeters");
        public static ForgeTypeId Kilonewtons { get; } = Unit("kilonewtons");

        private static ForgeTypeId Unit(string name) => new ForgeTypeId("autodesk.unit.unit:" + name + "-1.0.1");
    }
}
