// Stand-in for the CAD host's API type ScheduleSortGroupField.
namespace Autodesk.Revit.DB
{
    public class ScheduleSortGroupField
    {
        public ScheduleSortGroupField(ScheduleFieldId fieldId) { FieldId = fieldId; }

        public ScheduleFieldId FieldId { get; }
        public bool ShowHeader { get; set; }
    }
}
