// Stand-in for the CAD host's API type ScheduleFieldType.
namespace Autodesk.Revit.DB
{
    public enum ScheduleFieldType { Instance = 0, ElementType = 1, Count = 2 }
}
