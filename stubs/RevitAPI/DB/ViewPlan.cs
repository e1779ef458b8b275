// Stand-in for the CAD host's API type ViewPlan.
namespace Autodesk.Revit.DB
{
    public class ViewPlan : View
    {
        /// <summary>Stand-in only: makes the plan view inside the document.</summary>
        public ViewPlan(Document document, string name) : base(document, name) { }
    }
}
