// Stand-in for the CAD host's API type ElementIntersectsSolidFilter.
namespace Autodesk.Revit.DB
{
    /// <summary>Elements whose geometry meets the solid; such intersections are not computed here,
    /// so no element passes.</summary>
    public class ElementIntersectsSolidFilter : ElementFilter, System.IDisposable
    {
        public ElementIntersectsSolidFilter(Solid solid) { }

        internal override bool Passes(Element element) => false;

        public void Dispose() { }
    }
}
