// Stand-in for the CAD host's API type SpatialElementBoundaryOptions.
namespace Autodesk.Revit.DB
{
    public class SpatialElementBoundaryOptions
    {
        public SpatialElementBoundaryLocation SpatialElementBoundaryLocation { get; set; }
    }
}
