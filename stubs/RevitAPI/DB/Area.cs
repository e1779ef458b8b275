// Stand-in for the CAD host's API type Area.
namespace Autodesk.Revit.DB
{
    public class Area : SpatialElement
    {
        /// <summary>Stand-in only: makes the area inside the document.</summary>
        public Area(Document document, string name) : base(document, name, BuiltInCategory.INVALID) { }
    }
}
