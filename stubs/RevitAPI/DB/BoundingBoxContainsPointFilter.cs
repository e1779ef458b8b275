// Stand-in for the CAD host's API type BoundingBoxContainsPointFilter.
namespace Autodesk.Revit.DB
{
    public class BoundingBoxContainsPointFilter : ElementFilter
    {
        private readonly XYZ point;

        private readonly double tolerance;

        public BoundingBoxContainsPointFilter(XYZ point) { this.point = point; }

        /// <summary>Boxes that hold the point or come within the tolerance of it.</summary>
        public BoundingBoxContainsPointFilter(XYZ point, double tolerance) : this(point) { this.tolerance = tolerance; }

        internal override bool Passes(Element element)
        {
            BoundingBoxXYZ box = element.get_BoundingBox(null);
            return box != null && point.X >= box.Min.X - tolerance && point.Y >= box.Min.Y - tolerance && point.Z >= box.Min.Z - tolerance
                && point.X <= box.Max.X + tolerance && point.Y <= box.Max.Y + tolerance && point.Z <= box.Max.Z + tolerance;
        }
    }
}
