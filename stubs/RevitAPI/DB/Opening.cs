// Stand-in for the CAD host's API type Opening.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class Opening : Element
    {
        /// <summary>Stand-in only: makes the rectangular opening in the host, between the corners.</summary>
        public Opening(Element host, XYZ corner1, XYZ corner2) : base(host.Document, "Opening", BuiltInCategory.INVALID)
        {
            Host = host;
            BoundaryRect = new List<XYZ> { corner1, corner2 };
        }

        /// <summary>Stand-in only: makes the opening of the outline in the host.</summary>
        public Opening(Element host, CurveArray boundary) : base(host.Document, "Opening", BuiltInCategory.INVALID)
        {
            Host = host;
            BoundaryCurves = boundary;
        }

        public Element Host { get; }
        public bool IsRectBoundary => BoundaryRect != null;
        public IList<XYZ> BoundaryRect { get; }

        /// <summary>The outline of an opening made of curves; none for a rectangular one.</summary>
        public CurveArray BoundaryCurves { get; } = new CurveArray();
    }
}
