// Stand-in for the CAD host's API type ParameterType (older API).
namespace Autodesk.Revit.DB
{
    public enum ParameterType { Invalid = 0, Text = 1, Integer = 2, Number = 3, Length = 4, HVACTemperature = 5, Area = 6, Angle = 8, YesNo = 10, HVACHeatingLoad = 43, Material = 44, FamilyType = 38, URL = 9 }
}
