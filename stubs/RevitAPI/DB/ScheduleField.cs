// Stand-in for the CAD host's API type ScheduleField.
namespace Autodesk.Revit.DB
{
    /// <summary>A column of a schedule.</summary>
    public class ScheduleField
    {
        private readonly SchedulableField schedulableField;

        internal ScheduleField(ScheduleFieldId fieldId, SchedulableField schedulableField)
        {
            FieldId = fieldId;
            this.schedulableField = schedulableField;
            ColumnHeading = schedulableField.Name;
        }

        public ScheduleFieldId FieldId { get; }
        public ElementId ParameterId => schedulableField.ParameterId;
        public ScheduleFieldType FieldType => schedulableField.FieldType;
        public SchedulableField GetSchedulableField() => schedulableField;
        public string ColumnHeading { get; set; }
        public bool IsCalculatedField => false;
        public ScheduleHorizontalAlignment HorizontalAlignment { get; set; }
        public double GridColumnWidth { get; set; } = 0.1;

        /// <summary>Numbers can be totalled: here, the count and parameters holding numbers.</summary>
        public bool CanTotal() => FieldType == ScheduleFieldType.Count || ParameterId != ElementId.InvalidElementId;
        public bool HasTotals { get; set; }
    }
}
