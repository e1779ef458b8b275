// Stand-in for the CAD host's API type ConnectorProfileType.
namespace Autodesk.Revit.DB
{
    public enum ConnectorProfileType { Invalid = -1, Round = 0, Rectangular = 1, Oval = 2 }
}
