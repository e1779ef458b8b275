// Stand-in for the CAD host's API type FailureHandlingOptions.
namespace Autodesk.Revit.DB
{
    /// <summary>How a transaction treats warnings; no warnings arise here.</summary>
    public class FailureHandlingOptions
    {
        internal FailureHandlingOptions() { }
    }
}
