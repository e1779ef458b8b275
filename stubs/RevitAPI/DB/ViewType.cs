// Stand-in for the CAD host's API type ViewType.
namespace Autodesk.Revit.DB
{
    public enum ViewType { Undefined = 0, FloorPlan = 1, ThreeD = 4, DrawingSheet = 6, AreaPlan = 116, Section = 117, Detail = 118, Schedule = 119 }
}
