// Stand-in for the CAD host's API type ViewPlan.
namespace Autodesk.Revit.DB
{
    public class ViewPlan : View
    {
        /// <summary>Stand-in only: makes the plan view inside the document.</summary>
        public ViewPlan(Document document, string name) : base(document, name) { ViewType = ViewType.FloorPlan; }

        public static ViewPlan Create(Document document, ElementId viewFamilyTypeId, ElementId levelId)
            => new ViewPlan(document, document.GetElement(levelId)?.Name ?? "Plan") { LevelId = levelId };

        /// <summary>Stand-in only: settable, the area scheme of an area plan (null for others).</summary>
        public Element AreaScheme { get; set; }
    }
}
