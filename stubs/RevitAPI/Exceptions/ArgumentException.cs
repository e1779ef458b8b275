// Stand-in for the CAD host's API type Exceptions.ArgumentException.
namespace Autodesk.Revit.Exceptions
{
    public class ArgumentException : System.ApplicationException
    {
        public ArgumentException(string message) : base(message) { }
    }
}
