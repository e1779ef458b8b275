// Stand-in for the CAD host's API type PropertySetElement.
namespace Autodesk.Revit.DB
{
    /// <summary>A set of material properties; its values are its parameters.</summary>
    public class PropertySetElement : Element
    {
        public PropertySetElement(Document document, string name) : base(document, name, BuiltInCategory.INVALID) { }
    }
}
