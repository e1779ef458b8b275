// Stand-in for the CAD host's API type SchedulableField.
namespace Autodesk.Revit.DB
{
    /// <summary>Something a schedule can show: the count, or a parameter of the elements or their types.</summary>
    public class SchedulableField
    {
        public SchedulableField(ScheduleFieldType fieldType) : this(fieldType, ElementId.InvalidElementId) { }

        public SchedulableField(ScheduleFieldType fieldType, ElementId parameterId)
        {
            FieldType = fieldType;
            ParameterId = parameterId;
        }

        public ScheduleFieldType FieldType { get; }
        public ElementId ParameterId { get; }

        /// <summary>Stand-in only: the parameter's (or "Count") name.</summary>
        internal string Name { get; set; } = "Count";
    }
}
