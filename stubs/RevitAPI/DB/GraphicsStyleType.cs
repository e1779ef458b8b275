// Stand-in for the CAD host's API type GraphicsStyleType.
namespace Autodesk.Revit.DB
{
    public enum GraphicsStyleType { Projection = 1, Cut = 2 }
}
