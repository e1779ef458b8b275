// Stand-in for the CAD host's API type ElementIntersectsElementFilter.
namespace Autodesk.Revit.DB
{
    /// <summary>Elements that meet the element; here measured by their boxes, touching counts.</summary>
    public class ElementIntersectsElementFilter : ElementFilter
    {
        private readonly Element element;

        public ElementIntersectsElementFilter(Element element) { this.element = element; }

        public bool PassesFilter(Element other) => Passes(other);

        internal override bool Passes(Element other)
        {
            BoundingBoxXYZ box = element.get_BoundingBox(null);
            return other.Id != element.Id && box != null && new BoundingBoxIntersectsFilter(new Outline(box.Min, box.Max)).Passes(other);
        }
    }
}
