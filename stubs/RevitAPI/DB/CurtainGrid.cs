// Stand-in for the CAD host's API type CurtainGrid.
namespace Autodesk.Revit.DB
{
    public class CurtainGrid
    {
        private CurtainGrid() { }
    }
}
