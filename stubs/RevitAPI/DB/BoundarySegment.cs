// Stand-in for the CAD host's API type BoundarySegment.
namespace Autodesk.Revit.DB
{
    public class BoundarySegment
    {
        private readonly Curve curve;

        internal BoundarySegment(Curve curve) { this.curve = curve; }

        public Curve GetCurve() => curve;

        /// <summary>The element bounding the room along the segment.</summary>
        public ElementId ElementId { get; internal set; } = ElementId.InvalidElementId;

        /// <summary>Older API: the segment's curve.</summary>
        public Curve Curve => GetCurve();
    }
}
