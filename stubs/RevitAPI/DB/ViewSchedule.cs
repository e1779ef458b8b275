// Stand-in for the CAD host's API type ViewSchedule.
namespace Autodesk.Revit.DB
{
    /// <summary>A table of the elements of one category, with the fields its definition holds.</summary>
    public class ViewSchedule : View
    {
        public ViewSchedule(Document document, string name) : base(document, name) { Definition = new ScheduleDefinition(this); }

        public ScheduleDefinition Definition { get; }

        public static ViewSchedule CreateSchedule(Document document, ElementId categoryId)
        {
            ViewSchedule schedule = new ViewSchedule(document, GetDefaultNameForSchedule(document, categoryId));
            schedule.Definition.CategoryId = categoryId;
            return schedule;
        }

        /// <summary>An area schedule is of the area scheme given; a plain one with none.</summary>
        public static ViewSchedule CreateSchedule(Document document, ElementId categoryId, ElementId areaSchemeId) => CreateSchedule(document, categoryId);

        /// <summary>Any category (and none, for a multi-category schedule) can be scheduled here.</summary>
        public static bool IsValidCategoryForSchedule(ElementId categoryId) => true;

        /// <summary>"&lt;Category&gt; Schedule", numbered when that name is taken.</summary>
        public static string GetDefaultNameForSchedule(Document document, ElementId categoryId)
        {
            string name = (categoryId == ElementId.InvalidElementId ? "Multi-Category" : Category.GetCategory(document, (BuiltInCategory)categoryId.IntegerValue)?.Name) + " Schedule";
            string candidate = name;
            for (int i = 2; System.Linq.Enumerable.Any(document.Elements, e => e is ViewSchedule && e.Name == candidate); i++)
                candidate = name + " " + i;
            return candidate;
        }
    }
}
