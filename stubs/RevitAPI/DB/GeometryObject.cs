// Stand-in for the CAD host's API type GeometryObject.
namespace Autodesk.Revit.DB
{
    /// <summary>A piece of an element's geometry.</summary>
    public abstract class GeometryObject
    {
    }
}
