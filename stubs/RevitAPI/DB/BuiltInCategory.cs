// Stand-in for the CAD host's API type BuiltInCategory.
namespace Autodesk.Revit.DB
{
    public enum BuiltInCategory
    {
        INVALID = -1,
        OST_Walls = -2000011,
        OST_Windows = -2000014,
        OST_Doors = -2000023,
        OST_Furniture = -2000080,
        OST_Rooms = -2000160,
        OST_Levels = -2000240,
    }
}
