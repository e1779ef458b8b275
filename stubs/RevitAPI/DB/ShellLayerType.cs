// Stand-in for the CAD host's API type ShellLayerType.
namespace Autodesk.Revit.DB
{
    public enum ShellLayerType { Exterior = 0, Interior = 1 }
}
