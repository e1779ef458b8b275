// Stand-in for the CAD host's API type Face.
namespace Autodesk.Revit.DB
{
    /// <summary>A bounded surface of a solid.</summary>
    public abstract class Face : GeometryObject
    {
    }
}
