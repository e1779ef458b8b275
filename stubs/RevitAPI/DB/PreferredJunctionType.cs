// Stand-in for the CAD host's API type PreferredJunctionType.
namespace Autodesk.Revit.DB
{
    public enum PreferredJunctionType { Tee = 0, Tap = 1 }
}
