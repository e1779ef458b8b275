// Stand-in only: the triangles of a flat face, fanned from its first point.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    internal class PolygonMesh : Mesh
    {
        private readonly List<XYZ> vertices;

        internal PolygonMesh(List<XYZ> vertices) { this.vertices = vertices; }

        public override IList<XYZ> Vertices => vertices;
        public int NumTriangles => vertices.Count - 2;
    }
}
