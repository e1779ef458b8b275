// Stand-in for the CAD host's API type Connector.
namespace Autodesk.Revit.DB
{
    /// <summary>A connection point of building-services elements; families here have none.</summary>
    public class Connector
    {
        private Connector() { }

        /// <summary>Stand-in only: a connector of the element, joined to the other connectors.</summary>
        internal Connector(Element owner, ConnectorSet allRefs)
        {
            Owner = owner;
            AllRefs = allRefs;
        }

        public Element Owner { get; }
        public ConnectorSet AllRefs { get; } = new ConnectorSet();

        public Transform CoordinateSystem => Transform.Identity;
        public XYZ Origin => XYZ.Zero;
        public ConnectorProfileType Shape => ConnectorProfileType.Invalid;
        public FlowDirectionType Direction => FlowDirectionType.Bidirectional;
        public double Radius { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public MEPSystem MEPSystem => null;
        public void ConnectTo(Connector connector) { }
        public void DisconnectFrom(Connector connector) { }
    }
}
