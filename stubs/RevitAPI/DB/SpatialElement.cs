// Stand-in for the CAD host's API type SpatialElement.
namespace Autodesk.Revit.DB
{
    /// <summary>A room, space or area.</summary>
    public class SpatialElement : Element
    {
        /// <summary>Stand-in only: makes the spatial element inside the document, in the category.</summary>
        public SpatialElement(Document document, string name, BuiltInCategory category) : base(document, name, category) { }
    }
}
