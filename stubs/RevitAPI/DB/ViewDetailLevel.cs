// Stand-in for the CAD host's API type ViewDetailLevel.
namespace Autodesk.Revit.DB
{
    public enum ViewDetailLevel { Undefined = 0, Coarse = 1, Medium = 2, Fine = 3 }
}
