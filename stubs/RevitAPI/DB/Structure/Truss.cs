// Stand-in for the CAD host's API type Truss.
namespace Autodesk.Revit.DB.Structure
{
    public class Truss : Element
    {
        /// <summary>Stand-in only: makes the truss inside the document.</summary>
        public Truss(Document document, string name) : base(document, name, BuiltInCategory.OST_StructuralTruss) { }
    }
}
