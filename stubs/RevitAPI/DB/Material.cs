// Stand-in for the CAD host's API type Material.
namespace Autodesk.Revit.DB
{
    public class Material : Element
    {
        /// <summary>Stand-in only: makes the material inside the document.</summary>
        public Material(Document document, string name) : base(document, name, BuiltInCategory.INVALID) { }
    }
}
