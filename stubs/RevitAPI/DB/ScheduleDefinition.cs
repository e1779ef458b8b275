// Stand-in for the CAD host's API type ScheduleDefinition.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>The fields, filters and sorting of a schedule.</summary>
    public class ScheduleDefinition
    {
        private readonly ViewSchedule schedule;
        private readonly List<ScheduleField> fields = new List<ScheduleField>();
        private readonly List<ScheduleFilter> filters = new List<ScheduleFilter>();
        private readonly List<ScheduleSortGroupField> sortGroupFields = new List<ScheduleSortGroupField>();
        private int nextFieldId;

        internal ScheduleDefinition(ViewSchedule schedule) { this.schedule = schedule; }

        public ElementId CategoryId { get; internal set; } = ElementId.InvalidElementId;
        public bool IsItemized { get; set; } = true;

        /// <summary>The count, and each parameter that the elements of the schedule's category
        /// (or their types) have.</summary>
        public IList<SchedulableField> GetSchedulableFields()
        {
            // Fields come from parameters of elements in the document and their types, so with no
            // such elements only the count is offered; Revit lists a category's fields without
            // looking at elements.
            List<SchedulableField> result = new List<SchedulableField> { new SchedulableField(ScheduleFieldType.Count) };
            IEnumerable<Element> elements = schedule.Document.Elements.Where(e => !(e is ElementType) && e.Category != null
                && (CategoryId == ElementId.InvalidElementId || e.Category.Id == CategoryId));
            foreach (Element element in elements.ToList())
                foreach (Element holder in new[] { element, schedule.Document.GetElement(element.GetTypeId()) })
                    if (holder != null)
                        foreach (Parameter p in holder.Parameters)
                            if (!result.Any(f => f.ParameterId == p.Id))
                                result.Add(new SchedulableField(holder is ElementType ? ScheduleFieldType.ElementType : ScheduleFieldType.Instance, p.Id) { Name = p.Definition.Name });
            return result;
        }

        public ScheduleField AddField(SchedulableField schedulableField)
        {
            ScheduleField field = new ScheduleField(new ScheduleFieldId(nextFieldId++), schedulableField);
            fields.Add(field);
            return field;
        }

        public int GetFieldCount() => fields.Count;
        public ScheduleField GetField(int index) => fields[index];
        public ScheduleField GetField(ScheduleFieldId fieldId) => fields.First(f => f.FieldId == fieldId);
        public IList<ScheduleFieldId> GetFieldOrder() => fields.Select(f => f.FieldId).ToList();
        public void RemoveField(int index) => fields.RemoveAt(index);

        /// <summary>Puts the fields in the order of the ids (all of the fields must be given).</summary>
        public void SetFieldOrder(IList<ScheduleFieldId> fieldIds)
        {
            if (fieldIds.Count != fields.Count || fields.Any(f => !fieldIds.Contains(f.FieldId)))
                throw new Exceptions.ArgumentException("The order must name every field of the schedule once.");
            List<ScheduleField> ordered = fieldIds.Select(id => fields.First(f => f.FieldId == id)).ToList();
            fields.Clear();
            fields.AddRange(ordered);
        }

        public void AddFilter(ScheduleFilter filter) => filters.Add(filter);
        public void ClearFilters() => filters.Clear();
        public int GetFilterCount() => filters.Count;
        public ScheduleFilter GetFilter(int index) => filters[index];

        public void AddSortGroupField(ScheduleSortGroupField sortGroupField) => sortGroupFields.Add(sortGroupField);
        public void ClearSortGroupFields() => sortGroupFields.Clear();
        public int GetSortGroupFieldCount() => sortGroupFields.Count;
    }
}
