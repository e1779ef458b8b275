// Stand-in for the CAD host's API type FilledRegionType.
namespace Autodesk.Revit.DB
{
    public class FilledRegionType : ElementType
    {
        /// <summary>Stand-in only: makes the filled region type inside the document.</summary>
        public FilledRegionType(Document document, string name) : base(document, name, BuiltInCategory.INVALID) { }

        public Color BackgroundPatternColor { get; set; }
        public ElementId BackgroundPatternId { get; set; } = ElementId.InvalidElementId;
        public Color ForegroundPatternColor { get; set; }
        public ElementId ForegroundPatternId { get; set; } = ElementId.InvalidElementId;
    }
}
