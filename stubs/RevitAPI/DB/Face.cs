// Stand-in for the CAD host's API type Face.
namespace Autodesk.Revit.DB
{
    /// <summary>A bounded surface of a solid; only the extrusions made here have faces (flat ones).</summary>
    public abstract class Face : GeometryObject
    {
        public SetComparisonResult Intersect(Curve curve) => Intersect(curve, out IntersectionResultArray results);

        public abstract double Area { get; }
        public abstract EdgeArrayArray EdgeLoops { get; }
        public abstract ElementId MaterialElementId { get; }
        public abstract SetComparisonResult Intersect(Curve curve, out IntersectionResultArray results);
        public abstract IntersectionResult Project(XYZ point);
        public abstract Mesh Triangulate();
        public abstract Reference Reference { get; }

        /// <summary>Only flat faces are evaluated here (see PlanarFace).</summary>
        public virtual XYZ Evaluate(UV parameters) => throw new Exceptions.InvalidOperationException("Only flat faces are evaluated here.");
        public virtual XYZ ComputeNormal(UV point) => throw new Exceptions.InvalidOperationException("Only flat faces are evaluated here.");
        public virtual BoundingBoxUV GetBoundingBox() => throw new Exceptions.InvalidOperationException("Only flat faces are evaluated here.");
    }
}
