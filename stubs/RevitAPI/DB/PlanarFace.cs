// Stand-in for the CAD host's API type PlanarFace.
namespace Autodesk.Revit.DB
{
    public abstract class PlanarFace : Face
    {
        /// <summary>Older API: the face's normal and a point on it.</summary>
        public abstract XYZ Normal { get; }
        public abstract XYZ Origin { get; }
        public XYZ FaceNormal => Normal;
        public abstract XYZ XVector { get; }
        public abstract XYZ YVector { get; }

        /// <summary>The point at (u, v) along the face's axes from its origin.</summary>
        public override XYZ Evaluate(UV parameters) => Origin + XVector * parameters.U + YVector * parameters.V;
        public override XYZ ComputeNormal(UV point) => Normal;

        /// <summary>The (u, v) extents of the face's edges.</summary>
        public override BoundingBoxUV GetBoundingBox()
        {
            System.Collections.Generic.List<UV> uv = new System.Collections.Generic.List<UV>();
            foreach (EdgeArray loop in EdgeLoops)
                foreach (Edge edge in loop)
                    foreach (XYZ p in edge.Tessellate())
                        uv.Add(new UV((p - Origin).DotProduct(XVector), (p - Origin).DotProduct(YVector)));
            return new BoundingBoxUV(System.Linq.Enumerable.Min(uv, t => t.U), System.Linq.Enumerable.Min(uv, t => t.V),
                System.Linq.Enumerable.Max(uv, t => t.U), System.Linq.Enumerable.Max(uv, t => t.V));
        }
    }
}
