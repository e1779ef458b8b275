// Stand-in for the CAD host's API type TemporaryViewMode.
namespace Autodesk.Revit.DB
{
    public enum TemporaryViewMode { TemporaryHideIsolate = 2 }
}
