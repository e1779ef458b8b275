// Stand-in for the CAD host's API type PipeScheduleType.
namespace Autodesk.Revit.DB.Plumbing
{
    public class PipeScheduleType : ElementType
    {
        /// <summary>Stand-in only: makes the schedule type inside the document.</summary>
        public PipeScheduleType(Document document, string name) : base(document, name, BuiltInCategory.INVALID) { }
    }
}
