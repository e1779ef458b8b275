// Stand-in for the CAD host's API type RoutingPreferenceErrorLevel.
namespace Autodesk.Revit.DB
{
    public enum RoutingPreferenceErrorLevel { None = -1, OnlyErrors = 0, Error = 1 }
}
