// Stand-in for the CAD host's API type Connector.
namespace Autodesk.Revit.DB
{
    public class Connector
    {
        private Connector() { }
    }
}
