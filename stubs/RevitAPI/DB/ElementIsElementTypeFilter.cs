// Stand-in for the CAD host's API type ElementIsElementTypeFilter.
namespace Autodesk.Revit.DB
{
    /// <summary>Passes element types; inverted, passes everything else.</summary>
    public class ElementIsElementTypeFilter : ElementFilter
    {
        private readonly bool inverted;

        public ElementIsElementTypeFilter() : this(false) { }
        public ElementIsElementTypeFilter(bool inverted) { this.inverted = inverted; }

        internal override bool Passes(Element element) => element is ElementType != inverted;
    }
}
