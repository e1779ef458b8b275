// Stand-in for the CAD host's API type BoundingBoxIntersectsFilter.
namespace Autodesk.Revit.DB
{
    /// <summary>Elements whose box meets the outline (touching counts).</summary>
    public class BoundingBoxIntersectsFilter : ElementFilter
    {
        private readonly Outline outline;

        public BoundingBoxIntersectsFilter(Outline outline) { this.outline = outline; }

        internal override bool Passes(Element element)
        {
            BoundingBoxXYZ box = element.get_BoundingBox(null);
            return box != null && box.Min.X <= outline.MaximumPoint.X && box.Max.X >= outline.MinimumPoint.X
                && box.Min.Y <= outline.MaximumPoint.Y && box.Max.Y >= outline.MinimumPoint.Y
                && box.Min.Z <= outline.MaximumPoint.Z && box.Max.Z >= outline.MinimumPoint.Z;
        }
    }
}
