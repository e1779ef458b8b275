// Stand-in for the CAD host's API type UnitType (older API).
namespace Autodesk.Revit.DB
{
    public enum UnitType { UT_Undefined = -2, UT_Custom = -1, UT_Length = 0, UT_Number = 1, UT_Area = 2, UT_Volume = 3, UT_HVAC_Velocity = 33, UT_HVAC_DuctSize = 41, UT_PipeSize = 64 }
}
