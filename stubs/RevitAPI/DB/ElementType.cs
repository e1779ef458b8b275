// Stand-in for the CAD host's API type ElementType.
namespace Autodesk.Revit.DB
{
    /// <summary>A type of elements (as opposed to an instance).</summary>
    public class ElementType : Element
    {
        /// <summary>Stand-in only: makes the type inside the document, in the category.</summary>
        public ElementType(Document document, string name, BuiltInCategory category) : base(document, name, category) { }
    }
}
