// Stand-in for the CAD host's API type Mesh.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    /// <summary>Triangles approximating a face; faces here are never made, so neither are meshes.</summary>
    public abstract class Mesh : GeometryObject
    {
        public abstract IList<XYZ> Vertices { get; }
    }
}
