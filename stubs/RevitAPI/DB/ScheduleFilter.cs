// Stand-in for the CAD host's API type ScheduleFilter.
namespace Autodesk.Revit.DB
{
    /// <summary>Shows only the rows whose field compares as the filter says with the value.</summary>
    public class ScheduleFilter
    {
        public ScheduleFilter(ScheduleFieldId fieldId, ScheduleFilterType filterType, int value) : this(fieldId, filterType, (object)value) { }
        public ScheduleFilter(ScheduleFieldId fieldId, ScheduleFilterType filterType, double value) : this(fieldId, filterType, (object)value) { }
        public ScheduleFilter(ScheduleFieldId fieldId, ScheduleFilterType filterType, string value) : this(fieldId, filterType, (object)value) { }
        public ScheduleFilter(ScheduleFieldId fieldId, ScheduleFilterType filterType, ElementId value) : this(fieldId, filterType, (object)value) { }

        private ScheduleFilter(ScheduleFieldId fieldId, ScheduleFilterType filterType, object value)
        {
            FieldId = fieldId;
            FilterType = filterType;
            Value = value;
        }

        public ScheduleFieldId FieldId { get; }
        public ScheduleFilterType FilterType { get; }

        /// <summary>Stand-in only: the value compared with.</summary>
        public object Value { get; }
    }
}
