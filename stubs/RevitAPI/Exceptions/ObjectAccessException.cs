// Stand-in for the CAD host's API type ObjectAccessException.
namespace Autodesk.Revit.Exceptions
{
    public class ObjectAccessException : System.ApplicationException
    {
        public ObjectAccessException(string message) : base(message) { }
    }
}
