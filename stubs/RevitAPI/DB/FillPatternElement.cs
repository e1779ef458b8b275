// Stand-in for the CAD host's API type FillPatternElement.
namespace Autodesk.Revit.DB
{
    public class FillPatternElement : Element
    {
        /// <summary>Stand-in only: makes the pattern inside the document.</summary>
        public FillPatternElement(Document document, string name) : base(document, name, BuiltInCategory.INVALID) { }
    }
}
