// Stand-in for the CAD host's API type BoundarySegment.
namespace Autodesk.Revit.DB
{
    public class BoundarySegment
    {
        private BoundarySegment() { }

        public Curve GetCurve() => null;

        /// <summary>The element bounding the room along the segment.</summary>
        public ElementId ElementId { get; internal set; } = ElementId.InvalidElementId;

        /// <summary>Older API: the segment's curve.</summary>
        public Curve Curve => GetCurve();
    }
}
