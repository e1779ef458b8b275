// Stand-in for the CAD host's API type Edge.
namespace Autodesk.Revit.DB
{
    /// <summary>A bounding curve of a face.</summary>
    public abstract class Edge : GeometryObject
    {
    }
}
