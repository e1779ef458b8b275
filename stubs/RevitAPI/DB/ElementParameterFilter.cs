// Stand-in for the CAD host's API type ElementParameterFilter.
namespace Autodesk.Revit.DB
{
    public class ElementParameterFilter : ElementFilter
    {
        private readonly FilterRule rule;

        public ElementParameterFilter(FilterRule rule) { this.rule = rule; }

        internal override bool Passes(Element element) => rule.Passes(element);
    }
}
