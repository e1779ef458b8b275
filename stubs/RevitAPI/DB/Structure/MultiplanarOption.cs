// Stand-in for the CAD host's API type MultiplanarOption.
namespace Autodesk.Revit.DB.Structure
{
    public enum MultiplanarOption { IncludeOnlyPlanarCurves = 0, IncludeAllMultiplanarCurves = 1 }
}
