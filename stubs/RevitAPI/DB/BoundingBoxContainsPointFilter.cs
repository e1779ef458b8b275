// Stand-in for the CAD host's API type BoundingBoxContainsPointFilter.
namespace Autodesk.Revit.DB
{
    public class BoundingBoxContainsPointFilter : ElementFilter
    {
        private readonly XYZ point;

        public BoundingBoxContainsPointFilter(XYZ point) { this.point = point; }

        internal override bool Passes(Element element) => element.get_BoundingBox(null)?.Contains(point) == true;
    }
}
