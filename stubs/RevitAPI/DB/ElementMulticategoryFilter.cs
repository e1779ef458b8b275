// Stand-in for the CAD host's API type ElementMulticategoryFilter.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class ElementMulticategoryFilter : ElementFilter
    {
        private readonly HashSet<int> categories = new HashSet<int>();

        public ElementMulticategoryFilter(ICollection<BuiltInCategory> categories)
        {
            foreach (BuiltInCategory category in categories)
                this.categories.Add((int)category);
        }

        internal override bool Passes(Element element) => element.Category != null && categories.Contains(element.Category.Id.IntegerValue);
    }
}
