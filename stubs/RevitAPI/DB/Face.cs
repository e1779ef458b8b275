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
    }
}
