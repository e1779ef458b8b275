// Stand-in for the CAD host's API type PipeType.
namespace Autodesk.Revit.DB.Plumbing
{
    public class PipeType : MEPCurveType
    {
        /// <summary>Stand-in only: makes the pipe type inside the document.</summary>
        public PipeType(Document document, string name) : base(document, name, BuiltInCategory.OST_PipeCurves) { }

        /// <summary>Older API; stand-in only: settable, the pipe schedule of the type.</summary>
        public PipeScheduleType Class { get; set; }
    }
}
