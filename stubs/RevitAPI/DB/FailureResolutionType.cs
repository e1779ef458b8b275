// Stand-in for the CAD host's API type FailureResolutionType.
namespace Autodesk.Revit.DB
{
    public enum FailureResolutionType { Invalid = -1, Default = 0, DeleteElements = 1, UnlockConstraints = 2, MoveElements = 3 }
}
