// Stand-in for the CAD host's API type ConnectorManager.
namespace Autodesk.Revit.DB
{
    public class ConnectorManager
    {
        internal ConnectorManager() { }

        public ConnectorSet Connectors { get; } = new ConnectorSet();
    }
}
