// Stand-in for the CAD host's API type ElementCategoryFilter.
namespace Autodesk.Revit.DB
{
    public class ElementCategoryFilter : ElementFilter
    {
        private readonly BuiltInCategory category;

        public ElementCategoryFilter(BuiltInCategory category) { this.category = category; }
        public ElementCategoryFilter(ElementId categoryId) : this((BuiltInCategory)categoryId.IntegerValue) { }

        internal override bool Passes(Element element) => element.Category?.Id.IntegerValue == (int)category;
    }
}
