// Stand-in for the CAD host's API type DividedSurface.
namespace Autodesk.Revit.DB
{
    public class DividedSurface : Element
    {
        /// <summary>Stand-in only: makes the divided surface of the host inside the document.</summary>
        public DividedSurface(Document document, string name, Element host) : base(document, name, BuiltInCategory.INVALID) { Host = host; }

        public Element Host { get; }
    }
}
