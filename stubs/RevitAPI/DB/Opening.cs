// Stand-in for the CAD host's API type Opening.
namespace Autodesk.Revit.DB
{
    public class Opening : Element
    {
        /// <summary>Stand-in only: makes the opening inside the document.</summary>
        public Opening(Document document, string name) : base(document, name, BuiltInCategory.INVALID) { }
    }
}
