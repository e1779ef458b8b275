// Stand-in for the CAD host's API type ElementIsCurveDrivenFilter.
namespace Autodesk.Revit.DB
{
    /// <summary>The elements placed along a curve (or, inverted, the others).</summary>
    public class ElementIsCurveDrivenFilter : ElementFilter
    {
        private readonly bool inverted;

        public ElementIsCurveDrivenFilter() : this(false) { }
        public ElementIsCurveDrivenFilter(bool inverted) { this.inverted = inverted; }

        internal override bool Passes(Element element) => (element.Location is LocationCurve) != inverted;
    }
}
