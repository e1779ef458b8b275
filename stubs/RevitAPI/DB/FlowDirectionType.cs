// Stand-in for the CAD host's API type FlowDirectionType.
namespace Autodesk.Revit.DB
{
    public enum FlowDirectionType { Bidirectional = 0, In = 1, Out = 2 }
}
