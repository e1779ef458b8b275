// Stand-in for the CAD host's API type SpatialElementType.
namespace Autodesk.Revit.DB
{
    public enum SpatialElementType { Room = 0, Area = 1, Space = 2 }
}
