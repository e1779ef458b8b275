// Stand-in for the CAD host's API type FailureSeverity.
namespace Autodesk.Revit.DB
{
    public enum FailureSeverity { None = 0, Warning = 1, Error = 2, DocumentCorruption = 3 }
}
