// Stand-in for the CAD host's API type WallFunction.
namespace Autodesk.Revit.DB
{
    public enum WallFunction { Interior = 0, Exterior = 1, Foundation = 2, Retaining = 3, Soffit = 4, CoreShaft = 5 }
}
