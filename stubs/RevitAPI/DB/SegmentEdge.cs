// Stand-in only: a straight edge between two faces of a solid made here.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    internal class SegmentEdge : Edge
    {
        private readonly XYZ start;
        private readonly XYZ end;
        private readonly Reference reference;
        internal readonly List<Face> faces = new List<Face>();

        internal SegmentEdge(XYZ start, XYZ end)
        {
            this.start = start;
            this.end = end;
            reference = new Reference(this);
        }

        public override double ApproximateLength => start.DistanceTo(end);
        public override Curve AsCurve() => Line.CreateBound(start, end);
        public override IList<XYZ> Tessellate() => new List<XYZ> { start, end };
        public override Reference Reference => reference;
        public override Face GetFace(int index) => index < faces.Count ? faces[index] : null;

        /// <summary>The first face runs the edge from its start, the second the other way.</summary>
        public override Curve AsCurveFollowingFace(Face faceForDir) => faces.IndexOf(faceForDir) == 1 ? Line.CreateBound(end, start) : AsCurve();
        public override XYZ Evaluate(double param) => start + (end - start) * param;
        public override Reference GetEndPointReference(int index) => new Reference(this);
    }
}
