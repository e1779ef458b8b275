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
        OST_Assemblies = -2000267,
        OST_Parts = -2000269,
        OST_StructuralFraming = -2001320,
        OST_StructuralTruss = -2001336,
        OST_StructConnections = -2001350,
        OST_RvtLinks = -2001352,
        OST_MEPSpaces = -2003600,
        OST_Lines = -2000051,
        OST_GenericModel = -2000151,
        OST_PipeCurves = -2008044,
        OST_PipeFitting = -2008049,
        OST_Sprinklers = -2008099,
        OST_Floors = -2000032,
        OST_Ceilings = -2000038,
        OST_Grids = -2000220,
        OST_PipeAccessory = -2008055,
        OST_ProjectInformation = -2003101,
        OST_Viewers = -2000279,
    }
}
