// Stand-in for the CAD host's API type LinePatternElement.
namespace Autodesk.Revit.DB
{
    public class LinePatternElement : Element
    {
        /// <summary>Stand-in only: makes the pattern inside the document.</summary>
        public LinePatternElement(Document document, string name) : base(document, name, BuiltInCategory.INVALID) { }
    }
}
