// Stand-in for the CAD host's API type ScheduleHorizontalAlignment.
namespace Autodesk.Revit.DB
{
    public enum ScheduleHorizontalAlignment { Left = 0, Center = 1, Right = 2 }
}
