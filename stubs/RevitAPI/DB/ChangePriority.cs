// Stand-in for the CAD host's API type ChangePriority.
namespace Autodesk.Revit.DB
{
    public enum ChangePriority { FloorsRoofsStructuralWalls = 1, FreeStandingComponents = 2, Annotations = 3 }
}
