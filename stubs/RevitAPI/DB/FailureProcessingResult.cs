// Stand-in for the CAD host's API type FailureProcessingResult.
namespace Autodesk.Revit.DB
{
    public enum FailureProcessingResult { Continue = 0, ProceedWithRollBack = 1, ProceedWithCommit = 2, WaitForUserInput = 3 }
}
