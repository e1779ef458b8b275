// Stand-in for the CAD host's API type Rebar.
using System.Collections.Generic;

namespace Autodesk.Revit.DB.Structure
{
    /// <summary>A bar along its centreline; its location is neither a point nor a curve.</summary>
    public class Rebar : Element
    {
        private readonly List<Curve> centerline;

        /// <summary>Stand-in only: makes the bar inside the document.</summary>
        public Rebar(Document document, string name, IEnumerable<Curve> centerline) : base(document, name, BuiltInCategory.INVALID)
        {
            this.centerline = new List<Curve>(centerline);
            Location = new Location();
        }

        /// <summary>Stand-in only: settable, the element the bar is in.</summary>
        public ElementId HostId { get; set; } = ElementId.InvalidElementId;
        public ElementId GetHostId() => HostId;
        public ElementId RebarShapeId => ElementId.InvalidElementId;

        public IList<Curve> GetCenterlineCurves(bool adjustForSelfIntersection, bool suppressHooks, bool suppressBendRadius, MultiplanarOption multiplanarOption, int barPositionIndex)
            => new List<Curve>(centerline);
    }
}
