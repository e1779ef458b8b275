// Stand-in for the CAD host's API type PipeSegment.
namespace Autodesk.Revit.DB.Plumbing
{
    /// <summary>A pipe segment: its material and schedule with the sizes it comes in.</summary>
    public class PipeSegment : Segment
    {
        /// <summary>Stand-in only: makes the segment of the schedule type inside the document.</summary>
        public PipeSegment(Document document, string name, ElementId scheduleTypeId) : base(document, name) { ScheduleTypeId = scheduleTypeId; }

        public ElementId ScheduleTypeId { get; }
    }
}
