// Stand-in for the CAD host's API type SpatialElementBoundaryOptions.
namespace Autodesk.Revit.DB
{
    public class SpatialElementBoundaryOptions
    {
    }
}
