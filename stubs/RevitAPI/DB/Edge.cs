// Stand-in for the CAD host's API type Edge.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    /// <summary>A bounding curve of a face; only the extrusions made here have edges (straight ones).</summary>
    public abstract class Edge : GeometryObject
    {
        public abstract double ApproximateLength { get; }
        public abstract Curve AsCurve();
        public abstract IList<XYZ> Tessellate();
        public abstract Reference Reference { get; }
        public abstract Face GetFace(int index);

        /// <summary>The edge's curve, run the way the face's loop runs.</summary>
        public abstract Curve AsCurveFollowingFace(Face faceForDir);

        /// <summary>The point at the normalized parameter (0 at the start, 1 at the end).</summary>
        public abstract XYZ Evaluate(double param);
        public abstract Reference GetEndPointReference(int index);

        /// <summary>Older API names of GetFace and GetEndPointReference.</summary>
        public Face get_Face(int index) => GetFace(index);
        public Reference get_EndPointReference(int index) => GetEndPointReference(index);
    }
}
