// Stand-in for the CAD host's API type Zone.
namespace Autodesk.Revit.DB.Mechanical
{
    public class Zone : Element
    {
        /// <summary>Stand-in only: makes the zone inside the document.</summary>
        public Zone(Document document, string name) : base(document, name, BuiltInCategory.INVALID) { }
    }
}
