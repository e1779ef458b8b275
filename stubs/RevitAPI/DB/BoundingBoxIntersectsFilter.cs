// Stand-in for the CAD host's API type BoundingBoxIntersectsFilter.
namespace Autodesk.Revit.DB
{
    /// <summary>Elements whose box meets the outline (touching counts).</summary>
    public class BoundingBoxIntersectsFilter : ElementFilter
    {
        private readonly Outline outline;

        public BoundingBoxIntersectsFilter(Outline outline) { this.outline = outline; }

        /// <summary>How far apart the boxes may be and still count as meeting.</summary>
        public double Tolerance { get; set; }

        internal override bool Passes(Element element)
        {
            BoundingBoxXYZ box = element.get_BoundingBox(null);
            double t = Tolerance;
            return box != null && box.Min.X <= outline.MaximumPoint.X + t && box.Max.X >= outline.MinimumPoint.X - t
                && box.Min.Y <= outline.MaximumPoint.Y + t && box.Max.Y >= outline.MinimumPoint.Y - t
                && box.Min.Z <= outline.MaximumPoint.Z + t && box.Max.Z >= outline.MinimumPoint.Z - t;
        }
    }
}
