// Stand-in for the CAD host's API type CutFailureReason.
namespace Autodesk.Revit.DB
{
    public enum CutFailureReason { CutAllowed = 0, CutNotAllowedByElementType = 1 }
}
