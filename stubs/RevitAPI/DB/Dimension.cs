// Stand-in for the CAD host's API type Dimension.
namespace Autodesk.Revit.DB
{
    public class Dimension : Element
    {
        /// <summary>Stand-in only: makes the dimension inside the document.</summary>
        public Dimension(Document document, string name) : base(document, name, BuiltInCategory.INVALID) { }
    }
}
