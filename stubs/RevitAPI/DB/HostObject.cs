// Stand-in for the CAD host's API type HostObject.
namespace Autodesk.Revit.DB
{
    /// <summary>An element that can host others (walls, floors, roofs).</summary>
    public class HostObject : Element
    {
        /// <summary>Stand-in only: makes the host inside the document, in the category.</summary>
        public HostObject(Document document, string name, BuiltInCategory category) : base(document, name, category) { }
    }
}
