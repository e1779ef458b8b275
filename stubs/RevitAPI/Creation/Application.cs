// Stand-in for the CAD host's API type Creation.Application (the application's factory of geometry and sets).
namespace Autodesk.Revit.Creation
{
    public class Application
    {
    }
}
