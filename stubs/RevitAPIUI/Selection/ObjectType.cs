// Stand-in for the CAD host's API type ObjectType.
namespace Autodesk.Revit.UI.Selection
{
    public enum ObjectType { Nothing = 0, Element = 1, PointOnElement = 2 }
}
