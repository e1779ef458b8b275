// Stand-in for the CAD host's API type SpatialElementBoundaryLocation.
namespace Autodesk.Revit.DB
{
    public enum SpatialElementBoundaryLocation { Finish = 0, Center = 1, CoreBoundary = 2, CoreCenter = 3 }
}
