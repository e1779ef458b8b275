// Stand-in for the CAD host's API type RebarShape.
namespace Autodesk.Revit.DB.Structure
{
    public class RebarShape : ElementType
    {
        /// <summary>Stand-in only: makes the shape inside the document.</summary>
        public RebarShape(Document document, string name) : base(document, name, BuiltInCategory.INVALID) { }
    }
}
