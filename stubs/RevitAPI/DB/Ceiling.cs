// Stand-in for the CAD host's API type Ceiling.
namespace Autodesk.Revit.DB
{
    public class Ceiling : CeilingAndFloor
    {
        /// <summary>Stand-in only: makes the ceiling inside the document.</summary>
        public Ceiling(Document document, string name) : base(document, name, BuiltInCategory.OST_Ceilings) { }
    }
}
