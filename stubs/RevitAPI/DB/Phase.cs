// Stand-in for the CAD host's API type Phase.
namespace Autodesk.Revit.DB
{
    public class Phase : Element
    {
        /// <summary>Stand-in only: makes the phase inside the document.</summary>
        public Phase(Document document, string name) : base(document, name, BuiltInCategory.INVALID) { }
    }
}
