// Stand-in for the CAD host's API type ViewFamily.
namespace Autodesk.Revit.DB
{
    public enum ViewFamily { Invalid = 0, ThreeDimensional = 1 }
}
