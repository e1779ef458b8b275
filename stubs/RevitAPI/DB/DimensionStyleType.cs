// Stand-in for the CAD host's API type DimensionStyleType.
namespace Autodesk.Revit.DB
{
    public enum DimensionStyleType { Linear = 0, Angular = 1, Radial = 2, ArcLength = 3, SpotElevation = 4, SpotCoordinate = 5, Diameter = 6, LinearFixed = 7, SpotSlope = 8, AlignmentStationLabel = 9 }
}
