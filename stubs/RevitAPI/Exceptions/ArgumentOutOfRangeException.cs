// Stand-in for the CAD host's API type Exceptions.ArgumentOutOfRangeException.
namespace Autodesk.Revit.Exceptions
{
    public class ArgumentOutOfRangeException : ArgumentException
    {
        public ArgumentOutOfRangeException(string message) : base(message) { }
    }
}
