// Stand-in for the CAD host's API type ScheduleSheetInstance.
namespace Autodesk.Revit.DB
{
    /// <summary>A schedule placed on a sheet at a point.</summary>
    public class ScheduleSheetInstance : Element
    {
        private ScheduleSheetInstance(Document document, ElementId viewSheetId, ViewSchedule schedule, XYZ origin) : base(document, schedule.Name, BuiltInCategory.INVALID)
        {
            OwnerViewId = viewSheetId;
            ScheduleId = schedule.Id;
            Point = origin;
        }

        public ElementId ScheduleId { get; }
        public XYZ Point { get; set; }

        public static ScheduleSheetInstance Create(Document document, ElementId viewSheetId, ElementId scheduleId, XYZ origin)
        {
            if (!(document.GetElement(viewSheetId) is ViewSheet) || !(document.GetElement(scheduleId) is ViewSchedule schedule))
                throw new Exceptions.ArgumentException("A schedule is placed on a sheet.");
            return new ScheduleSheetInstance(document, viewSheetId, schedule, origin);
        }
    }
}
