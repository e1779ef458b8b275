// Stand-in for the CAD host's API type ElementIntersectsSolidFilter.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>Elements whose geometry meets the solid. Here solids are compared by their boxes
    /// (exact for boxes along the axes): an element passes when the box of one of its solids (or,
    /// without solids, its own box) overlaps the solid's with some volume. Rooms, spaces and areas
    /// are not taken by the host's intersection filters.</summary>
    public class ElementIntersectsSolidFilter : ElementFilter, System.IDisposable
    {
        private readonly BoundingBoxXYZ box;

        public ElementIntersectsSolidFilter(Solid solid) { box = Box(solid); }

        internal override bool Passes(Element element)
        {
            if (element is SpatialElement)
                return false;
            List<BoundingBoxXYZ> boxes = element.get_Geometry(null).OfType<Solid>().Select(Box).Where(b => b != null).ToList();
            if (boxes.Count == 0 && element.get_BoundingBox(null) != null)
                boxes.Add(element.get_BoundingBox(null));
            return box != null && boxes.Any(b => Overlap(b.Min.X, b.Max.X, box.Min.X, box.Max.X) && Overlap(b.Min.Y, b.Max.Y, box.Min.Y, box.Max.Y) && Overlap(b.Min.Z, b.Max.Z, box.Min.Z, box.Max.Z));
        }

        private static bool Overlap(double min1, double max1, double min2, double max2) => System.Math.Min(max1, max2) - System.Math.Max(min1, min2) > 1e-9;

        private static BoundingBoxXYZ Box(Solid solid)
        {
            List<XYZ> points = solid.Edges.items.OfType<Edge>().SelectMany(e => new[] { e.AsCurve().GetEndPoint(0), e.AsCurve().GetEndPoint(1) }).ToList();
            return points.Count == 0 ? null : new BoundingBoxXYZ
            {
                Min = new XYZ(points.Min(p => p.X), points.Min(p => p.Y), points.Min(p => p.Z)),
                Max = new XYZ(points.Max(p => p.X), points.Max(p => p.Y), points.Max(p => p.Z)),
            };
        }

        public void Dispose() { }
    }
}
