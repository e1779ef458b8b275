// Stand-in for the CAD host's API type CeilingAndFloor.
namespace Autodesk.Revit.DB
{
    public class CeilingAndFloor : HostObject
    {
        /// <summary>Stand-in only: makes the ceiling or floor inside the document, in the category.</summary>
        public CeilingAndFloor(Document document, string name, BuiltInCategory category) : base(document, name, category) { }
    }
}
