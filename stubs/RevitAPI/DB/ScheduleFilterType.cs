// Stand-in for the CAD host's API type ScheduleFilterType.
namespace Autodesk.Revit.DB
{
    public enum ScheduleFilterType { Equal = 0, NotEqual = 1, GreaterThan = 2, LessThan = 4 }
}
