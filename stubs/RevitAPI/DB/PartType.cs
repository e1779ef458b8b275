// Stand-in for the CAD host's API type PartType.
namespace Autodesk.Revit.DB
{
    public enum PartType { Undefined = 0, Elbow = 5, Cap = 15, Tee = 6, Transition = 7 }
}
