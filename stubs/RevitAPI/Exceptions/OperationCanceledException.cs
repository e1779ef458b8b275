// Stand-in for the CAD host's API type Exceptions.OperationCanceledException.
namespace Autodesk.Revit.Exceptions
{
    /// <summary>The user cancelled, for example a pick.</summary>
    public class OperationCanceledException : System.ApplicationException
    {
        public OperationCanceledException(string message) : base(message) { }
    }
}
