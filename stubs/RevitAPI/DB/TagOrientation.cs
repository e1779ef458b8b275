// Stand-in for the CAD host's API type TagOrientation.
namespace Autodesk.Revit.DB
{
    public enum TagOrientation { Horizontal = 0, Vertical = 1 }
}
