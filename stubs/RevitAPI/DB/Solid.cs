// Stand-in for the CAD host's API type Solid.
namespace Autodesk.Revit.DB
{
    /// <summary>A closed volume. Elements carry the solids given them; an extrusion made here knows
    /// its volume and centre, and has faces and edges when its profile is one loop of lines.</summary>
    public class Solid : GeometryObject
    {
        private readonly XYZ centroid;

        internal Solid(double volume, XYZ centroid)
        {
            Volume = volume;
            this.centroid = centroid;
        }

        public double Volume { get; }
        public double SurfaceArea => System.Linq.Enumerable.Sum(Faces, f => f.Area);
        public FaceArray Faces { get; } = new FaceArray();
        public EdgeArray Edges { get; } = new EdgeArray();
        public XYZ ComputeCentroid() => centroid;

        /// <summary>Stand-in only: the material all the solid's faces are of.</summary>
        public void SetMaterial(ElementId materialId)
        {
            foreach (Face face in Faces)
                if (face is PolygonFace polygon)
                    polygon.materialId = materialId;
        }

        /// <summary>Stand-in only: gives the solid its flat faces (each loop counter-clockwise seen
        /// from outside); faces meeting along a segment share its edge.</summary>
        internal void AddFaces(System.Collections.Generic.IEnumerable<System.Collections.Generic.List<XYZ>> loops)
        {
            foreach (var loop in loops)
            {
                PolygonFace face = new PolygonFace(loop);
                Faces.items.Add(face);
                for (int i = 0; i < loop.Count; i++)
                {
                    XYZ a = loop[i], b = loop[(i + 1) % loop.Count];
                    SegmentEdge edge = System.Linq.Enumerable.FirstOrDefault(System.Linq.Enumerable.OfType<SegmentEdge>(Edges.items), e => e.AsCurve().GetEndPoint(0).IsAlmostEqualTo(b) && e.AsCurve().GetEndPoint(1).IsAlmostEqualTo(a));
                    if (edge == null)
                        Edges.items.Add(edge = new SegmentEdge(a, b));
                    edge.faces.Add(face);
                    face.AddEdge(edge);
                }
            }
        }
    }
}
