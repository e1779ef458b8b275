// Stand-in for the CAD host's API type DisplayUnit.
namespace Autodesk.Revit.DB
{
    public enum DisplayUnit { IMPERIAL = 0, METRIC = 1 }
}
