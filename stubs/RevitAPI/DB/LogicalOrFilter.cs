// Stand-in for the CAD host's API type LogicalOrFilter.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class LogicalOrFilter : ElementFilter
    {
        private readonly List<ElementFilter> filters;

        public LogicalOrFilter(IList<ElementFilter> filters) { this.filters = new List<ElementFilter>(filters); }

        internal override bool Passes(Element element) => filters.Any(f => f.Passes(element));
    }
}
