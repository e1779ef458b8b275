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

        public ElementMulticategoryFilter(ICollection<BuiltInCategory> categories, bool inverted) : this(categories)
        {
            this.inverted = inverted;
        }

        public ElementMulticategoryFilter(ICollection<ElementId> categoryIds, bool inverted)
        {
            foreach (ElementId id in categoryIds)
                categories.Add(id.IntegerValue);
            this.inverted = inverted;
        }

        private readonly bool inverted;

        internal override bool Passes(Element element) => (element.Category != null && categories.Contains(element.Category.Id.IntegerValue)) != inverted;
    }
}
