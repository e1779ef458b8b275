// Stand-in for the CAD host's API type Exceptions.InvalidOperationException.
namespace Autodesk.Revit.Exceptions
{
    public class InvalidOperationException : System.ApplicationException
    {
        public InvalidOperationException(string message) : base(message) { }
    }
}
