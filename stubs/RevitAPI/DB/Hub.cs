// Stand-in for the CAD host's API type Hub.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    /// <summary>A joint of the analytical model: one connector per element meeting there, each
    /// joined to a connector of that element.</summary>
    public class Hub : Element
    {
        private readonly XYZ origin;
        private readonly ConnectorManager connectorManager = new ConnectorManager();

        /// <summary>Stand-in only: makes the hub at the point, joining the elements.</summary>
        public Hub(Document document, XYZ origin, IEnumerable<Element> joined) : base(document, "Hub", BuiltInCategory.INVALID)
        {
            this.origin = origin;
            foreach (Element element in joined)
            {
                ConnectorSet refs = new ConnectorSet();
                refs.connectors.Add(new Connector(element, new ConnectorSet()));
                connectorManager.Connectors.connectors.Add(new Connector(this, refs));
            }
        }

        public XYZ GetOrigin() => origin;
        public ConnectorManager GetHubConnectorManager() => connectorManager;
    }
}
