// Stand-in for the CAD host's API type Connector.
namespace Autodesk.Revit.DB
{
    /// <summary>A connection point of building-services elements, joined to the connectors it
    /// touches (AllRefs).</summary>
    public class Connector
    {
        private Connector() { }

        /// <summary>Stand-in only: a connector of the element, joined to the other connectors.</summary>
        internal Connector(Element owner, ConnectorSet allRefs)
        {
            Owner = owner;
            AllRefs = allRefs;
        }

        /// <summary>Stand-in only: a connector of the pipe, duct or fitting (whose MEPModel is set)
        /// at the point, added to the element's connector manager.</summary>
        public Connector(Element owner, XYZ origin, FlowDirectionType direction, Domain domain)
        {
            Owner = owner;
            Origin = origin;
            Direction = direction;
            Domain = domain;
            ((owner as MEPCurve)?.ConnectorManager ?? (owner as FamilyInstance).MEPModel.ConnectorManager).Connectors.connectors.Add(this);
        }

        public Element Owner { get; }
        public ConnectorSet AllRefs { get; } = new ConnectorSet();

        /// <summary>At the origin, its Z axis pointing out of the element (away from the middle of a
        /// pipe's curve or from a fitting's location point).</summary>
        public Transform CoordinateSystem
        {
            get
            {
                XYZ centre = Owner?.Location is LocationCurve curve ? (curve.Curve.GetEndPoint(0) + curve.Curve.GetEndPoint(1)) / 2
                    : (Owner?.Location as LocationPoint)?.Point;
                XYZ z = centre == null || centre.IsAlmostEqualTo(Origin) ? XYZ.BasisZ : (Origin - centre).Normalize();
                XYZ x = z.CrossProduct(XYZ.BasisZ).IsZeroLength() ? XYZ.BasisX : z.CrossProduct(XYZ.BasisZ).Normalize();
                Transform system = Transform.CreateTranslation(Origin);
                system.BasisX = x;
                system.BasisY = z.CrossProduct(x);
                system.BasisZ = z;
                return system;
            }
        }

        /// <summary>Stand-in only: settable.</summary>
        public XYZ Origin { get; set; } = XYZ.Zero;
        public ConnectorProfileType Shape { get; set; } = ConnectorProfileType.Invalid;
        public FlowDirectionType Direction { get; set; } = FlowDirectionType.Bidirectional;
        public Domain Domain { get; set; } = Domain.DomainUndefined;
        public ConnectorType ConnectorType { get; set; } = ConnectorType.End;
        public double Angle { get; set; }
        public double Radius { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public MEPSystem MEPSystem { get; set; }
        public bool IsConnected => AllRefs.Size > 0;
        /// <summary>The manager of the owner's connectors.</summary>
        public ConnectorManager ConnectorManager => (Owner as MEPCurve)?.ConnectorManager ?? (Owner as FamilyInstance)?.MEPModel?.ConnectorManager;

        public void ConnectTo(Connector connector)
        {
            if (AllRefs.connectors.Contains(connector))
                return;
            AllRefs.connectors.Add(connector);
            connector.AllRefs.connectors.Add(this);
        }

        public void DisconnectFrom(Connector connector)
        {
            AllRefs.connectors.Remove(connector);
            connector.AllRefs.connectors.Remove(this);
        }
    }
}
