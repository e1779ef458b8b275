// Stand-in for the CAD host's API type Mesh.
namespace Autodesk.Revit.DB
{
    public class Mesh : GeometryObject
    {
        private Mesh() { }
    }
}
