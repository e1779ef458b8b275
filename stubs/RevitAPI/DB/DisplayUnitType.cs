// Stand-in for the CAD host's API type DisplayUnitType (older API).
namespace Autodesk.Revit.DB
{
    public enum DisplayUnitType { DUT_UNDEFINED = -2, DUT_CUSTOM = -1, DUT_METERS = 0, DUT_CENTIMETERS = 1, DUT_MILLIMETERS = 2, DUT_DECIMAL_FEET = 3, DUT_DECIMAL_INCHES = 4, DUT_CELSIUS = 5, DUT_GENERAL = 6 }
}
