// Stand-in for the CAD host's API type LogicalAndFilter.
namespace Autodesk.Revit.DB
{
    public class LogicalAndFilter : ElementFilter
    {
        private readonly ElementFilter filter1;
        private readonly ElementFilter filter2;

        public LogicalAndFilter(ElementFilter filter1, ElementFilter filter2)
        {
            this.filter1 = filter1;
            this.filter2 = filter2;
        }

        private readonly System.Collections.Generic.List<ElementFilter> filters;

        public LogicalAndFilter(System.Collections.Generic.IList<ElementFilter> filters) { this.filters = new System.Collections.Generic.List<ElementFilter>(filters); }

        internal override bool Passes(Element element) => filters != null ? filters.TrueForAll(f => f.Passes(element)) : filter1.Passes(element) && filter2.Passes(element);
    }
}
